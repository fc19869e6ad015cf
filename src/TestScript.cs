/*
 * When its tk2dUIItem is released, logs a message and opens the shop.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	
	void Start () {
		GetComponent<tk2dUIItem>().OnUp += showShop;
	}

	void showShop () {
		Debug.Log("show");
		UI_Shop.add(true);
	}
}
