/*
 * Grants a speed achievement when the level completes within 19 seconds of Awake; after that,
 * Check clears isFast and completion grants nothing.
 */
using UnityEngine;

public class LevelFlowersAndCannons : MonoBehaviour
{
	private bool isFast = true;

	public LevelFlowersAndCannons ()
	{
	}

	void Awake ()
	{
		NotificationCenter.getI.addCallback ("level_completed", levelCompleted);	
	
		Invoke ("Check", 19f);
	}

	void OnDestroy ()
	{
		NotificationCenter.getI.removeCallback ("level_completed", levelCompleted);	
	}

	private void Check ()
	{
		isFast = false;
	}

	private void levelCompleted (object sender_in)
	{
		if (isFast) {
			AchievementsManager.instance.achievementUnlocked ("YOUR_FAST_RUNNER_ACHIEVEMENT_ID", 100f);
		}
	}
}
