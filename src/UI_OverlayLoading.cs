/*
 * Creates a loading overlay from a Resources prefab and places it inside a new container object
 * set 29 units past the tk2d camera on z. After succes or failed is called, the whole container is
 * removed half a second later.
 */
using UnityEngine;

public class UI_OverlayLoading : MonoBehaviour 
{
	public static UI_OverlayLoading add()
	{
        Object prefab = Resources.Load("prefabs/UI/UI_OverlayLoading");
		GameObject go_temp = Instantiate(prefab) as GameObject;
		GameObject containter = new GameObject("Overlay Loading Container");
		containter.transform.position = new Vector3(0, 0, tk2dCamera.Instance.transform.position.z + 29.0f);
		go_temp.transform.parent = containter.transform;
		go_temp.transform.localPosition = Vector3.zero;
		
		UI_OverlayLoading _UI_OverlayLoading = go_temp.GetComponent<UI_OverlayLoading>();
		_UI_OverlayLoading.configurate();

		return _UI_OverlayLoading;
	}


	// Use this for initialization
	public void configurate() 
	{
		
	}

	public void succes()
	{
		Invoke("Remove", 0.5f);
	}

	public void failed()
	{
		Invoke("Remove", 0.5f);
	}

	public void Remove()
	{
		// Destroys the parent container, not only this object, so the wrapper created in add is
		// removed along with the overlay.
		Destroy(transform.parent.gameObject);
	}
}
