/*
 * Stages a two-skeleton scene: one skeleton waits hidden, ready to walk, while the other loops a
 * fighting animation. When the sensor of the object named "bob" enters the skeletons trigger, both
 * become walkers heading in opposite directions. A second trigger unlocks an achievement. Each
 * handler unsubscribes itself on its first match, so each effect happens once. configurate must
 * run first because it resolves every scene object the handlers use.
 */
using UnityEngine;

public class Level2FightingSkeletons : LevelObject {

	private SkeletonAnimation skeleton1;
	private SkeletonAnimation skeleton2;
	private LevelTrigger trigger;
	private LevelTrigger triggerA;
	public Level2FightingSkeletons() {}
	
	public override void configurate() {
		base.configurate();
		skeleton1 = GameObject.Find("Skeleton1").transform.Find("graphics").GetComponent<SkeletonAnimation>();
		skeleton2 = GameObject.Find("Skeleton2").transform.Find("graphics").GetComponent<SkeletonAnimation>();
		skeleton1.loop = true;
		skeleton1.AnimationName = "go";
		// Skeleton1 stays inactive until reverseSkeletons switches its parent back on.
		skeleton1.transform.parent.gameObject.SetActive(false);
		skeleton2.loop = true;
		skeleton2.AnimationName = "2FightingSkeletons";
		trigger = GameObject.Find("skeletons_trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		triggerA = GameObject.Find("achievement_trigger").GetComponent<LevelTrigger>();
		triggerA.onColliderEnter_evnt += onAchievementTriggerEnter;

	}
	
	private void onTriggerEnter(Collider2D collider_in) {
		// Only a collider named "sensor" whose parent is "bob" counts; other bodies entering the
		// trigger are ignored.
		if( (collider_in.name == "sensor") && (collider_in.transform.parent.name == "bob") ) {
			trigger.onColliderEnter_evnt -= onTriggerEnter;
			reverseSkeletons();
		}
	}
	
	private void onAchievementTriggerEnter(Collider2D collider_in) {
		if( (collider_in.name == "sensor") && (collider_in.transform.parent.name == "bob") ) {
			triggerA.onColliderEnter_evnt -= onAchievementTriggerEnter;
			AchievementsManager.instance.achievementUnlocked("ACHIEVEMENT_ID_FIGHTING_SKELETONS", 100f);
		}
	}
	
	private void reverseSkeletons() {
		PlaySound("Sceleton_Going");
		// A -1 X scale mirrors skeleton2's whole object so it faces the way it then walks,
		// direction -1.
		skeleton2.transform.parent.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
		skeleton2.loop = true;
		skeleton2.AnimationName = "go";
		skeleton1.transform.parent.gameObject.SetActive(true);
		skeleton1.loop = true;
		skeleton1.AnimationName = "go";
		// Turning off kinematic hands skeleton1 to physics so it can move once it appears.
		skeleton1.transform.parent.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
		skeleton2.transform.parent.gameObject.GetComponent<LevelSkeleton>().go_moving(-1);
		skeleton1.transform.parent.gameObject.GetComponent<LevelSkeleton>().go_moving(1);
	}
}
