/*
 * Fades a full-screen tk2d sprite overlay in or out. The static add either creates one global
 * object named "overlay" at a fixed depth in front of the camera, or creates an "overlay_bg" child
 * 3 units behind a given parent. show and hide both restart the same coroutine, and isOverlay
 * gives its direction: fade in and keep the collider on, or fade out and destroy the object.
 * remove only finds the global "overlay", so a parented one is faded out through hide on the
 * instance that add returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Overlay : MonoBehaviour
{
	private bool isOverlay;

	private tk2dSprite overlay;

	public static void add(float z = 71f)
	{
		// Does nothing if an "overlay" already exists, so repeated calls never stack overlays.
		if (GameObject.Find("overlay") == null)
		{
			GameObject overlayObject = Instantiate(Resources.Load("prefabs/UI/overlay")) as GameObject;
			overlayObject.name = "overlay";
			overlayObject.transform.position = tk2dCamera.Instance.transform.position + new Vector3(0f, 0f, z);
			overlayObject.GetComponent<UI_Overlay>().show();
		}
	}

	public static UI_Overlay add(Transform parent)
	{
		GameObject overlayObject = Instantiate(Resources.Load("prefabs/UI/overlay")) as GameObject;
		overlayObject.name = "overlay_bg";
		overlayObject.transform.parent = parent;
		overlayObject.transform.position = new Vector3(parent.position.x, parent.position.y, parent.position.z + 3f);
		overlayObject.GetComponent<UI_Overlay>().show();
		return overlayObject.GetComponent<UI_Overlay>();
	}

	public static void remove()
	{
		Debug.Log("remove");
		if (GameObject.Find("overlay") != null)
		{
			GameObject.Find("overlay").GetComponent<UI_Overlay>().hide();
		}
	}

	public void show()
	{
		isOverlay = false;
		overlay = GetComponent<tk2dSprite>();
		// The collider is enabled on show, and it stays on until the fade-out ends.
		GetComponent<BoxCollider>().enabled = true;
		StopCoroutine("OverlayAnimation");
		StartCoroutine("OverlayAnimation");
	}

	public void hide()
	{
		isOverlay = true;
		overlay = GetComponent<tk2dSprite>();
		// Stopping first keeps a fade-in and a fade-out from running at once; the fade-out starts
		// from the current alpha.
		StopCoroutine("OverlayAnimation");
		StartCoroutine("OverlayAnimation");
	}

	private IEnumerator OverlayAnimation()
	{
		float targetAlpha;
		float alphaFactor;
		if (isOverlay)
		{
			targetAlpha = 0f;
			alphaFactor = -0.03f;
		}
		else
		{
			overlay.color = new Color(255f, 255f, 255f, 0f);
			targetAlpha = 1f;
			// Alpha moves 0.03 per frame, so a full fade from 0 to 1 takes about 34 frames (34 ×
			// 0.03 = 1.02) before it is snapped to the target.
			alphaFactor = 0.03f;
		}
		while (true)
		{
			overlay.color += new Color(0f, 0f, 0f, alphaFactor);
			if (overlay.color.a >= targetAlpha && targetAlpha > 0f)
			{
				break;
			}
			if (overlay.color.a <= 0f && targetAlpha == 0f)
			{
				break;
			}
			yield return Time.deltaTime;
		}
		overlay.color = new Color(255f, 255f, 255f, targetAlpha);
		if (isOverlay)
		{
			// After fading out, the collider is turned off and the overlay object destroyed; after
			// fading in, the flag is flipped so a direct restart of the coroutine would fade out.
			GetComponent<BoxCollider>().enabled = false;
			isOverlay = false;
			Destroy(gameObject);
		}
		else
		{
			isOverlay = true;
		}
	}
}
