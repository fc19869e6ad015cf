/*
 * Shows and hides a full-screen layer in one of two modes, picked by whether the prefab carries a
 * SkeletonAnimation. The loading layer plays appearance or disappearance and reports after a fixed
 * 0.8 s. The plain layer fades a tk2dSprite between transparent and opaque black. Both paths end
 * by firing onShowed_evnt or onHiden_evnt, and hiding also deactivates the object.
 */
using UnityEngine;
using System;
using System.Collections;

public class RestartLayer : MonoBehaviour{

	bool isLoadingLayer = false;

	public bool isToShowOnStart = false;

	tk2dSprite restartLayer;
	public event Action<RestartLayer> onShowed_evnt;
	public event Action<RestartLayer> onHiden_evnt;

	public static RestartLayer add(bool isLoading = true, bool isToShowOnStart_in = false) {
		UnityEngine.Object prefab = null;
		if(isLoading) {
			prefab = Resources.Load("prefabs/UI/loading_layer");
		} else {
			prefab = Resources.Load("prefabs/UI/restart_layer");
		}

		GameObject newLayer = UnityEngine.Object.Instantiate(prefab) as GameObject;
		// The layer is placed at z 50 plus the tk2d camera's z, at the camera's origin in x and y.
		newLayer.transform.position= new Vector3(0.0f, 0.0f, 50.0f + tk2dCamera.Instance.transform.position.z);
		newLayer.name = "Restart Layer";

		// Start runs after this method returns, so the flag set here decides whether Start shows
		// or hides the new layer.
		newLayer.GetComponent<RestartLayer>().isToShowOnStart = isToShowOnStart_in;
		return newLayer.GetComponent<RestartLayer>();
	}

	void Start() {
		// A loading layer is recognised only by the presence of a SkeletonAnimation, so show and
		// hide branch on the prefab that add loaded.
		isLoadingLayer = GetComponent<SkeletonAnimation>() != null;

		if(isToShowOnStart) {
			show();
		} else {
			hide();
		}
	}

	public void show() {
		gameObject.SetActive(true);
		if(isLoadingLayer) {
			showLoadingLayer();
		} else {
			StartCoroutine("showRestartLayer");
		}
	}

	public void hide() {
		if(isLoadingLayer) {
			hideLoadingLayer();
		} else {
			StartCoroutine("hideRestartLayer");
		}
	}

	/* Restart Simple Layer*/
	private IEnumerator showRestartLayer() {
		restartLayer = GetComponent<tk2dSprite>();
		restartLayer.color = new Color(0,0,0,0);
		while (true) {
			// Alpha rises by 0.05 each frame, so a full fade takes about twenty frames. Yielding a
			// plain number waits one frame.
			restartLayer.color = new Color(0,0,0,restartLayer.color.a+0.05f);
			yield return Time.deltaTime;
			if(restartLayer.color.a >= 1)
				break;
		}

		if(onShowed_evnt!=null){
			onShowed_evnt(this);
		}
	}

	private IEnumerator hideRestartLayer() {
		restartLayer = GetComponent<tk2dSprite>();
		restartLayer.gameObject.SetActive(true);
		// Hiding always starts from fully opaque, even when the layer was never shown.
		restartLayer.color = new Color(0,0,0,1);
		while (true) {
			restartLayer.color = new Color(0,0,0,restartLayer.color.a-0.05f);
			yield return Time.deltaTime;
			if(restartLayer.color.a <= 0) {
				break;
			}
		}

		gameObject.SetActive(false);

		if(onHiden_evnt!=null){
			onHiden_evnt(this);
		}
	}

	/* Loading layer */
	private void showLoadingLayer() {
		GetComponent<SkeletonAnimation>().AnimationName = "appearance";
		Invoke("isLoadingShowed", 0.8f);
	}
	
	private void isLoadingShowed() {
		gameObject.SetActive(true);
		
		if(onShowed_evnt!=null){
			onShowed_evnt(this);
		}
	}
	
	private void hideLoadingLayer() {
		GetComponent<SkeletonAnimation>().AnimationName = "disappearance";
		Invoke("isLoadingHidden", 0.8f);
	}
	
	private void isLoadingHidden() {
		gameObject.SetActive(false);
		if(onHiden_evnt!=null){
			onHiden_evnt(this);
		}
	}

}
