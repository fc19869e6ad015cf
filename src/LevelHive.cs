/*
 * Springs a hive trap. configurate finds the Spine graphics, the first collider's
 * ColliderExtension and the wasp_positions marker, then listens for the sensor of the object named
 * bob. The first such hit unsubscribes, moves the hive and bob to fixed z depths and plays
 * fly_from_the_hive once. When that animation completes, the hive switches to a looping statics
 * animation and one wasp prefab is spawned at each child of wasp_positions.
 */
using UnityEngine;

public class LevelHive : LevelObject 
{
	[HideInInspector]
	public SkeletonAnimation  graphix;

	[HideInInspector]
	public ColliderExtension colliderExtension;

	[HideInInspector]
	public GameObject waspPositions;

	private BobController bob;

	public LevelHive() : base() {}

	public override void configurate()
	{
		base.configurate ();

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();

		waspPositions = transform.Find("wasp_positions").gameObject;

		colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
	}

	// Обработчик попадания в сенсор
	private void onTriggerEnter2D(Collider2D collider_in){
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob"){
			// Unsubscribed at once so the trap fires only once.
			colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;
			eatBob();
		}
	}

	private void eatBob()
	{		
		PlaySound("Bee_FlyingOutFromHive");

		//перемещаем улей куда-то назад
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -16);
		GameObject bob = GameObject.Find("bob");
		bob.transform.position = new Vector3(bob.transform.position.x, bob.transform.position.y, -20);

		changeState("fly_from_the_hive", false);
		graphix.state.Complete += addWasps;
	}

	private void addWasps(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Removed first, so the looping statics animation cannot spawn more wasps on each loop.
		graphix.state.Complete -= addWasps;

		changeState("statics", true);

		//добавляем в точки ос
		GameObject wasp = Resources.Load("prefabs/level/wasp") as GameObject;

		// One wasp per child position; with no children, none are spawned.
		for(int i = 0; i < waspPositions.transform.childCount; i++)
		{
			GameObject wasp_inst = Instantiate(wasp);

			// Parented to level_container rather than to the hive.
			wasp_inst.transform.parent = GameObject.Find("level_container").transform;
			wasp_inst.transform.position = waspPositions.transform.GetChild(i).position;
			wasp_inst.transform.position = new Vector3(wasp_inst.transform.position.x, wasp_inst.transform.position.y, -21);
		}
	}

	private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// The current animation is kept unless isHard forces a restart; flipX is preserved across
		// Reset.
		if(graphix.AnimationName == name_in && isHard == false)
			return;

		graphix.gameObject.SetActive(false);

		bool flip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flip;

		graphix.gameObject.SetActive(true);
	}

}
