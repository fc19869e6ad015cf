/*
 * Each frame sets the tiled sprite's width to 100 times its vertical distance from baseLineObject,
 * keeping its height; for example, 1.5 units apart gives a width of 150.
 */
using UnityEngine;

public class LevelMaskGraphicsItem : MonoBehaviour {
	public GameObject baseLineObject;
	protected tk2dTiledSprite maskedSprite;

	public LevelMaskGraphicsItem() {
	}

	public void Update() {
		if (maskedSprite == null) {
			maskedSprite = GetComponent<tk2dTiledSprite>();
		}

		if (maskedSprite && baseLineObject) {
			maskedSprite.dimensions = new Vector2(Mathf.Abs(baseLineObject.transform.position.y - transform.position.y)*100, maskedSprite.dimensions.y);
		}
	}
}
