/*
 * A press on its tk2dUIItem runs a handler with an empty body.
 */
using UnityEngine;

public class TestApplovin : MonoBehaviour {
    public bool video;

    private tk2dUIItem item;

    void Start()
    {
        item = GetComponent<tk2dUIItem>();
        item.OnDown += Item_OnDown;
    }


    private void Item_OnDown()
    {
    }
}
