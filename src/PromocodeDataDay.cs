/*
 * Hides the promo button on Awake once promocodeEnd has passed.
 */
using UnityEngine;
using System;

public class PromocodeDataDay : MonoBehaviour {
    public GameObject button;
    public DateTime promocodeEnd = new DateTime(2016, 5, 20, 0, 0, 0);
    
    void Awake()
    {
        if (getTrueDate(promocodeEnd))
            button.SetActive(false);
    }

    bool getTrueDate(DateTime time)
    {
        // Compare is negative only when time is earlier than now.
        if (DateTime.Compare(time, DateTime.Now) < 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
