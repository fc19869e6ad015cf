/*
 * Hooks a handler onto the click event of the tk2dUIItem on the same GameObject in Start and
 * unhooks it in OnDestroy; showad asks Free2PlayManager for the main-menu interstitial ad.
 */
using UnityEngine;

public class TestInterstitial : MonoBehaviour
{
    public bool IsMENU;
    private tk2dUIItem uiitem;
    // Start is called before the first frame update
    void Start()
    {
        uiitem = GetComponent<tk2dUIItem>();
        // GetComponent returns null when the GameObject has no tk2dUIItem, so this line would then
        // throw.
        uiitem.OnClick += Uiitem_OnClick;
    }



    private void OnDestroy()
    {
        uiitem.OnClick -= Uiitem_OnClick;
    }
    private void Uiitem_OnClick()
    {
    }
    private void showad()
    {
        Free2PlayManager.instance.ShowInterstitialAdMainMenu();
    }
}
