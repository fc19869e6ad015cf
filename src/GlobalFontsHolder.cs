/*
 * Keeps font names and tk2d font data alive across scene loads.
 */
using UnityEngine;

public class GlobalFontsHolder : MonoBehaviour
{
    public string[] fontNames;
    public tk2dFontData[] fontsData;
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this);
    }
}
