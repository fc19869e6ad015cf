/*
 * Types keyboard input into a GUIText each frame. Backspace removes the last character, Enter
 * prints the text, and other characters are appended.
 */
using UnityEngine;
					
public class guirtr : MonoBehaviour{
	public GUIText gt;
	
	void Start () {
	gt = GetComponent<GUIText> ();
}
	
	void Update (){
		foreach (char c in Input.inputString) {
			if (c == "\b"[0])
			{
				// Backspace on empty text does nothing.
				if (gt.text.Length != 0)
				{
					gt.text = gt.text.Substring (0, gt.text.Length-1);
				}
			}
			else
			{
				if (c == "\n"[0] || c == "\r"[0])
				{
					print ("User entered his name: " + gt.text);
				}
				else
				{
					gt.text += c;
				}
			}
		}
	}
}
