/*
 * Empty class with only a parameterless constructor and no data.
 */
using UnityEngine;

public class StoreItems
{
    public StoreItems()
    {
    }
}
