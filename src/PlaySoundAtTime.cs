/*
 * Plays the sound named namesound once through SoundsManager, times seconds after Start.
 */
using UnityEngine;


public class PlaySoundAtTime: MonoBehaviour
{

    public string namesound;

    public float times = 0.2f;
    // Use this for initialization
    void Start()
    {
            

            Invoke("PlaySound", times);
     
    }


    void PlaySound()
    {
        SoundsManager.getI().callAction(namesound);

    }
}
