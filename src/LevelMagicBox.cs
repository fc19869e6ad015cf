/*
 * A box that changes the creature it shows, frog to skeleton to bumblebee to key, on each action
 * notification, with a drop-and-rise animation. When the key appears, it posts "disable_button"
 * and closes "doors_for_button". When bob's sensor then enters "KeyTrigger", the key turns, rises
 * together with the door, and both objects are destroyed. isConverting blocks actions until the
 * rise finishes. typeThing moves on at once, while the object swap follows 0.6 seconds later.
 */
using UnityEngine;

public class LevelMagicBox : LevelObject {

	public GameObject Frog;
	public GameObject bumblebee;
	public GameObject skeleton;
	public GameObject key;
	#region EVENT_ACTION
	public const int EVENT_ACTION = 0;
	#endregion

	#region EVENT_ACTION_IS_COMPLETE
	public const int EVENT_ACTION_IS_COMPLETE = 0;
	#endregion
	
	SkeletonAnimation graphix;

	enum TypeThings {frog = 0, skeleton = 1, bumblebee = 2, key = 3};

	private GameObject magicObject;
	private TypeThings typeThing;
	private bool isConverting;


	private LevelTrigger stoneTrigger;
	private SkeletonAnimation doorAnimation;
	
	public override void configurate() {
		base.configurate();

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		idle();

		// Both scene objects are found by name and must exist when configurate runs.
		stoneTrigger = GameObject.Find("KeyTrigger").GetComponent<LevelTrigger>(); 
		stoneTrigger.onColliderEnter_evnt += onTriggerEnter;

		doorAnimation = GameObject.Find("DoorForGoldenKey").transform.Find("graphics").GetComponent<SkeletonAnimation>();

		// All four objects are hidden before the frog is shown.
		Frog.SetActive(false);
		skeleton.SetActive(false);
		// The skeleton's graphics child is switched on now, so it shows once the parent is
		// activated.
		skeleton.transform.Find("graphics").gameObject.SetActive(true);
		bumblebee.SetActive(false);
		key.SetActive(false);

		typeThing = TypeThings.frog;
		createNewObject(typeThing);
	}
	
	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		
		if(levelItem.ownEventsEnable[LevelMagicBox.EVENT_ACTION]){
			NotificationCenter.getI.addCallback(levelItem.ownEvents[LevelMagicBox.EVENT_ACTION], action);
		}
	}

	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		
		if(levelItem.ownEventsEnable[LevelMagicBox.EVENT_ACTION]){
			NotificationCenter.getI.removeCallback(levelItem.ownEvents[LevelMagicBox.EVENT_ACTION], action);
		}
	}

	private void action(Object sender_in) {
		// Actions are ignored while the box is animating and once the key has been reached.
		if(isConverting){ return; }
		if(typeThing == TypeThings.key){ return; }

		drops();

		switchObjects();
	}

	private void idle() {
		setState("up");
		isConverting = false;
	}

	private void drops() {
		isConverting = true;
		PlaySound("MagicBox_Down");
		setState("drops", false);
		// Chain: drops, then CompleteDrops starts rises, then CompleteRises calls idle, which
		// clears isConverting. Each handler is added after setState so it sits on the state the
		// animation runs on.
		graphix.state.Complete += CompleteDrops;
	}

	private void CompleteDrops(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= CompleteDrops;

		setState("rises", false);
		graphix.state.Complete += CompleteRises;
	}

	private void CompleteRises(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= CompleteRises;
		idle();
	}

	private void createNewObject(TypeThings type) {
		switch (type){
			case TypeThings.frog:
				Frog.SetActive(true);
				Frog.transform.position = new Vector3(4.8f, 3.8f, -4f);
				magicObject = Frog;
				break;
			case TypeThings.skeleton:
				skeleton.SetActive(true);
				skeleton.transform.position = new Vector3(4.8f, 3.8f, -4f);
				magicObject = skeleton;
				break;
			case TypeThings.bumblebee:
				bumblebee.SetActive(true);
				bumblebee.transform.position = new Vector3(4.8f, 3.36f, -4f);
				magicObject = bumblebee;
				break;
			case TypeThings.key:
				key.SetActive(true);
				key.transform.position = new Vector3(4.8f, 3.7f, -4f);
				magicObject = key;
				// Reaching the key posts "disable_button" and forces a non-looping "close" on the
				// doors.
				NotificationCenter.getI.postNotification("disable_button", this);
				GameObject.Find("doors_for_button").GetComponent<LevelInteractiveAnimation>().PlayAnimForName("close", false, true);
				break;
		}
	}

	private void switchObjects(){
		// typeThing advances now, and the swap runs 0.6 seconds later through Invoke by method
		// name, so those names must match the methods below.
		if(typeThing == TypeThings.frog){
			typeThing = TypeThings.skeleton;
			Invoke("FrogToSkeleton", 0.6f);
		}else if (typeThing == TypeThings.skeleton){
			typeThing = TypeThings.bumblebee;
			Invoke("SkeletonToBumblebee", 0.6f);
		}else if (typeThing == TypeThings.bumblebee){
			typeThing = TypeThings.key;
			Invoke("BumblebeeToKey", 0.6f);
		}
	}

	private void FrogToSkeleton(){
		Destroy(magicObject);
		createNewObject(TypeThings.skeleton);
	}

	private void SkeletonToBumblebee(){
		Destroy(magicObject);
		createNewObject(TypeThings.bumblebee);
	}

	private void BumblebeeToKey(){
		Destroy(magicObject);
		createNewObject(TypeThings.key);
	}

	/// <summary>
	/// Destroys only this component, not its GameObject.
	/// </summary>
	protected void onLevelEnded(object sender_in) {
		Destroy(this);
	}

	private void onTriggerEnter(Collider2D collider_in)
	{
		// Only bob's sensor counts; the handler unsubscribes, so the key opens once.
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob"){
			stoneTrigger.onColliderEnter_evnt -= onTriggerEnter;

			SkeletonAnimation skingrap = key.transform.Find("graphics").GetComponent<SkeletonAnimation>();
			skingrap.AnimationName = "open";
			skingrap.loop = false;
			skingrap.Reset();
			PlaySound("Key_Turning");
			// When "open" completes, MoveUpKeyAndDoor continues the sequence.
			key.transform.Find("graphics").GetComponent<SkeletonAnimation>().state.Complete += MoveUpKeyAndDoor;
		}
	}

	private void MoveUpKeyAndDoor(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		key.transform.Find("graphics").GetComponent<SkeletonAnimation>().state.Complete -= MoveUpKeyAndDoor;

		PlaySound("Door_OpenByKey");

		SkeletonAnimation skingrap = key.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		skingrap.AnimationName = "rises_key";
		skingrap.loop = false;
		skingrap.Reset();
		key.transform.Find("graphics").GetComponent<SkeletonAnimation>().state.Complete += OpenDoors;

		// The door rises at the same time as the key.
		doorAnimation.AnimationName = "rises_door";
		doorAnimation.loop = false;
		doorAnimation.Reset();
	}

	private void OpenDoors(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		key.transform.Find("graphics").GetComponent<SkeletonAnimation>().state.Complete -= OpenDoors;

		// When the key's rise completes, the key and the door's parent object are removed at once.
		DestroyImmediate(key);
		DestroyImmediate(doorAnimation.transform.parent.gameObject);
	}

	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		// Asking for the current animation does nothing unless isHard forces a restart; flipX is
		// kept across Reset.
		if(graphix.AnimationName == name_in && !isHard){
			return;
		}
		
		graphix.gameObject.SetActive(false);
		bool flipX = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flipX;
		graphix.gameObject.SetActive(true);
	}
}
