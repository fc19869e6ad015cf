/*
 * Holds one public cursorState string per object, defaulting to "hand".
 */
#pragma warning disable 0414

public class UI_TouchClickZone : UnityEngine.MonoBehaviour {
public string cursorState = "hand";
}
