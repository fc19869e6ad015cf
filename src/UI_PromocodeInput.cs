/*
 * Draws a promo code text field with IMGUI at a fixed screen rect whenever canShow is set, and
 * caps the typed text at nine characters.
 */
using UnityEngine;

public class UI_PromocodeInput : MonoBehaviour
{
	public Rect posr;

	public string promocodetext = "444";

	public float width = 400f;

	public float height = 70f;

	private Vector3 pp;

	public bool canShow;

	public GUIStyle style = new GUIStyle();

	private void Start()
	{
		pp = Camera.main.WorldToScreenPoint(transform.localPosition);
		// The rect is fixed at (200, 200) with the width and height fields, whatever pp holds.
		posr = new Rect(200f, 200f, width, height);
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		if (canShow)
		{
			promocodetext = GUI.TextField(posr, promocodetext, style);
			// Text longer than eight characters is cut to its first nine, so ten typed characters
			// become nine.
			if (promocodetext.Length > 8)
			{
				promocodetext = promocodetext.Substring(0, 9);
			}
		}
	}
}
