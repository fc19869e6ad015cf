/*
 * Shows a tk2d text mesh for ShowTime seconds, then fades its alpha to zero frame by frame and
 * destroys the whole GameObject; Start caches the mesh and schedules toFade, which starts the fade
 * coroutine by name.
 */
using UnityEngine;
using System.Collections;

public class FadeOutTextMesh : MonoBehaviour
{ 
    tk2dTextMesh hintText;
    public float ShowTime = 2.5f;
    public float HideSpeed = 2f;
    
    void Start()
    {
        hintText = GetComponent<tk2dTextMesh>();
        Invoke("toFade", ShowTime);
    }

    void toFade()
    {
        StartCoroutine("fadeOutTextAnim");
    }

    IEnumerator fadeOutTextAnim()
    {
        hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, 1f);
        hintText.Commit();
        while (true)
        {
            // With HideSpeed 2 the alpha drops by 2 per second, so from 1 it reaches 0 after about
            // 0.5 s.
            hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, hintText.color.a - (HideSpeed * Time.deltaTime));
            hintText.Commit();
            yield return Time.deltaTime;
            if (hintText.color.a <= 0f)
            {
                break;
            }
        }
        Destroy(this.gameObject);
    }
}
