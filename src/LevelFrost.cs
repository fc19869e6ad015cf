/*
 * Keeps all child objects hidden until the notification named by event_name. That notification
 * shows them, freezes bob, counts an achievement and plays two sounds through the LevelObject on
 * the same object.
 */
using UnityEngine;

public class LevelFrost : MonoBehaviour
{
	public string event_name = "Freezing";

	void Awake ()
	{
		for(int i =0; i< transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
		NotificationCenter.getI.addCallback (event_name, freezeBob);
	}

	void OnDestroy ()
	{
		NotificationCenter.getI.removeCallback (event_name, freezeBob);
	}

	private void freezeBob (Object arg)
	{

		for(int i =0; i< transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
		BobController bob = FindObjectOfType<BobController> ();
		bob.onFrostBegin ();
		AchievementsManager.instance.CounterToAchievements ("New_Ace_Age");
		var levelObject = GetComponent <LevelObject> ();
		levelObject.PlaySound ("Freezer");
		// The second sound is delayed 1 s so it follows the freeze sound.
		levelObject.DelayPlaySound ("BobIsFrozen", 1f);
	}
}
