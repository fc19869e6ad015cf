/*
 * Plays an in or out animation on a child Animator, with isShowed making show and hide each act
 * only once until the other runs; the child starts hidden, and hide leaves it active.
 */
using UnityEngine;

public class UI_ChooseRooms_Unlocker : MonoBehaviour
{
    public Animator inside;

    bool isShowed = false;

    void Start()
    {
        inside.gameObject.SetActive(false);
    }

    public void show()
    {
        if (isShowed)
            return;

        isShowed = true;
        inside.gameObject.SetActive(true);
        inside.Play("ChooseRooms_Unlocker_Animation");
    }

    public void hide()
    {
        if (!isShowed)
            return;

        isShowed = false;
        inside.Play("ChooseRooms_Unlocker_Animation_out");
    }
}
