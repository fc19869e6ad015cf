/*
 * Panel that tells how a skin is unlocked. configurate picks the layout: for star or puzzle it
 * shows the icon and count of the needed items, and for puzzle also the chapter number. Any other
 * type loads a custom description prefab by name from Resources and places it under description.
 * The close button hides all these sections, destroys the custom instance and raises onClose_evnt.
 */
using System;
using UnityEngine;
using Spine;

public class UI_About_Skin : MonoBehaviour {
	public tk2dUIItem closeButton;
	public tk2dSprite itemIcon;
	public tk2dTextMesh numOfNeedItemsText;
	public GameObject needItemDescription;
	public GameObject description;
	public GameObject chapterText;
	public tk2dTextMesh chaperNumText;
	public GameObject descriptionUsual;
	private GameObject customDescription;

	public event System.Action<UI_About_Skin> onClose_evnt;

	void Start () {
		SoundsManager.getI ().callAction("item_locked");
		closeButton.OnUp += close;
	}

	public void configurate (string type, string numOfItems = "", string customPrefabName = "", string chapterNum = "") {
		if (type == "star" || type == "puzzle") {
			needItemDescription.SetActive(true);
			// The icon name is built from the type, so "star" gives "star_fo_open_panel".
			itemIcon.SetSprite(type + "_fo_open_panel");
			numOfNeedItemsText.text = numOfItems;
			numOfNeedItemsText.Commit();
			descriptionUsual.SetActive(true);
			if (type == "puzzle") {
				chapterText.SetActive(true);
				chaperNumText.gameObject.SetActive(true);
				chaperNumText.text = chapterNum;
				chaperNumText.Commit();
			}
		} else {
			descriptionUsual.SetActive(false);
			description.SetActive(true);
			var resource = Resources.Load("prefabs/UI/custom_shop_skin_descriptions/" + customPrefabName);
			customDescription = Instantiate(resource) as GameObject;
			customDescription.transform.parent = description.transform;
			// Zero local position puts the custom description at the origin of its new parent.
			customDescription.transform.localPosition = Vector3.zero;
		}
	}

	void close () {
		Destroy(customDescription);
		descriptionUsual.SetActive(false);
		needItemDescription.SetActive(false);
		chapterText.SetActive(false);
		chaperNumText.gameObject.SetActive(false);
		description.SetActive(false);
		if (onClose_evnt != null) {
			onClose_evnt(this);
		}
	}
}
