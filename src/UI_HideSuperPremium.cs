/*
 * When the store reports super premium in Awake, the object is destroyed. If disableBtn is set,
 * the UI item is deactivated and its graphics sprite is swapped to disabledSkin instead.
 */
using UnityEngine;

public class UI_HideSuperPremium : MonoBehaviour {

	public bool disableBtn = false;
	public string disabledSkin;

	void Awake () {
		if(GameManagerStore.Instance.IsSuper){
			if(disableBtn){
				GetComponent<BaseUIItem>().isActive = false;
				transform.Find("graphics").GetComponent<tk2dSprite>().SetSprite(disabledSkin);
			}else{
				Destroy(gameObject);
			}
		}
	}
}
