/*
 * Fires fireballs on a timer: the first after delayStart seconds, then one every step seconds,
 * until the BobController reports failure, which ends the chain of Invoke calls.
 */
using UnityEngine;

public class LevelSimpleGun : MonoBehaviour {
    Object fireballPrefab;
    public float delayStart;
    public float step = 1f;
    public float speed = 15f;
    BobController bob;


    void Awake()
    {
        bob = FindObjectOfType<BobController>();
        Invoke("shot", delayStart);
    }

    void shot()
    {
        if (bob.isFailed) return;
        addFireball();
        Invoke("shot", step);
        
    }

    void addFireball()
    {
        // The prefab is loaded on the first shot and cached for later ones.
        if (fireballPrefab == null) fireballPrefab = Resources.Load("prefabs/level/Fireball 3");
        GameObject current_fireball = Instantiate(fireballPrefab) as GameObject;
        current_fireball.GetComponent<LevelFireballChapter4>().go(this.gameObject, speed);
    }

}
