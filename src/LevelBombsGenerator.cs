/*
 * Drops a bomb through a hatch when a lever is pulled, then brings the bomb back after it reaches
 * a trigger. A pull plays "open", releases the bomb to physics and schedules "close" one second
 * later. The lever flips itself back after 0.3 s and re-subscribes. When a collider whose
 * grandparent is named "bomb" hits the trigger, the bomb is moved 0.3 above its start, made
 * kinematic and slid home by a coroutine, which then sets isReady. Until then, further pulls only
 * reset the lever.
 */
using UnityEngine;
using System.Collections;

public class LevelBombsGenerator : LevelObject {
	private LevelTrigger trigger;
	private LevelLever lever;
	private GameObject bomb;
	private SkeletonAnimation graphix;
	private Vector3 returnPoint;
	/// <summary>
	/// False from a drop until the bomb is back at returnPoint, which blocks a second drop.
	/// </summary>
	private bool isReady = true;
	
	
	public LevelBombsGenerator() {}
	
	public override void configurate() {
		base.configurate();
		trigger = transform.Find("trigger").GetComponent<LevelTrigger>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		lever = transform.Find("lever").GetComponent<LevelLever>();
		bomb = transform.Find("bomb").gameObject;
		returnPoint = bomb.transform.position;
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		// timeScale 0 freezes the hatch animation until the first drop starts it.
		graphix.timeScale = 0f;
		lever.onSwitched_evnt += leverSwitched;
	}
	
	private void leverSwitched(LevelLever lever_in) {
		// While unsubscribed, other switch events in the 0.3 s window are ignored until
		// returnLever binds again.
		lever.onSwitched_evnt -= leverSwitched;
		lever.switchActive(this);
		Invoke("returnLever", 0.3f);
		
		if(isReady) {
			isReady = !isReady;
			bombFall();
		}
	}
	
	private void returnLever() {
		lever.switchActive(this);
		lever.switchLever();
		lever.onSwitched_evnt += leverSwitched;
	}
	
	private void bombFall() {
		graphix.timeScale = 1f;
		setState("open", false, false);
		Invoke("closeDoor", 1f);
		bomb.GetComponent<Rigidbody2D>().isKinematic = false;
	}
	
	private void closeDoor() {
		setState("close", false, false);
	}
	
	private void onTriggerEnter(Collider2D collider_in) {
		if(collider_in.transform.parent.parent.name != "bomb") return;
		bomb.transform.position = returnPoint + new Vector3(0f, 0.3f);
		SetKinematic(bomb.GetComponent<Rigidbody2D>());
		StartCoroutine("returnBomb");
	}
	
	IEnumerator returnBomb() {
		while(true) {
			// MoveTowards advances at most Time.deltaTime per frame, which is one unit per second,
			// and lands exactly on returnPoint, so the equality check ends the loop.
			bomb.transform.position = Vector3.MoveTowards(bomb.transform.position, returnPoint, Time.deltaTime);
			yield return Time.deltaTime;
			if (bomb.transform.position == returnPoint) 
				break;
		};
		isReady = true;
	}
	
	private void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
		// An animation that is already set is left alone unless isHard is true. Deactivating,
		// resetting and reactivating restarts the clip while keeping the skeleton's flip.
		if (graphix.AnimationName == name_in && !isHard)
			return;
		
		graphix.gameObject.SetActive(false);
		bool isFlip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = isFlip;
		graphix.gameObject.SetActive(true);
	}
}
