/*
 * When the tk2dUIItem on the same GameObject is released, starts a coroutine that sends a web
 * request to an address built from the saved purchase name and token, then waits for the request
 * to finish.
 */
using UnityEngine;
using System.Collections;

public class TestSoomlaShop : MonoBehaviour{
	
	tk2dUIItem buyButton;
	
	// Use this for initialization
	void Start () {
		buyButton = GetComponent<tk2dUIItem>();
		buyButton.OnUp += BuyButton_OnUp;
	}
	
	void BuyButton_OnUp ()
	{
		StartCoroutine(unlock());
	}
	
	IEnumerator unlock()
	{
		WWW www = new WWW("https://www.googleapis.com/androidpublisher/v2/applications/com.quavoto.snailbob2.gp/purchases/subscriptions/" + SavesManager.getI.namepurchase + "/tokens/" + SavesManager.getI.tokenpurchase + ":cancel");
		yield return www;
	}
}
