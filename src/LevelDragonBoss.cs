/*
 * Runs a three-round dragon boss fight, with numOfAttack as the round index. Each round starts in
 * normal mode, where attackAllActions fires the round's heads at bob in volleys. A mirror then
 * slides in and the loop restarts in mirror mode. In mirror mode, a fireball from the round's
 * matching head, fired while bob stands in that head's trigger zone, is sent to the mirror and
 * ends the loop. The externally called attacked stops the coroutine. After rounds 0 and 1, the
 * dragon retreats, a wasp wave flies, and when the last wasp finishes, nextAttack starts the next
 * round. After round 2, the dragon disappears and bob's fall and disappearance animations lead to
 * a "level_completed" notification.
 */
using UnityEngine;
using System.Collections;

public class LevelDragonBoss : LevelObject {
	public float attackEveryHeadDelay = 0.5f;
	public float attackDelay = 3f;
	public float mirrorMovingSpeed = 1f;
	public float delayAfterMirrorShowed = 1f;
	public float attackDelayWhenMirror = 1f;
	[HideInInspector]
	public int numOfAttacksBeforeMirror = 2;
	public int numOfAttacksBeforeMirrorOne = 2;
	public int numOfAttacksBeforeMirrorTwo = 1;
	public int numOfAttacksBeforeMirrorThree = 3;
	public float waspAttackDelay = 1f;
	
		
	private LevelTrigger bobTriggerTop;
	private LevelTrigger bobTriggerMiddle;
	private LevelTrigger bobTriggerBottom;
	
	private GameObject currentWaspWave;
	
	/// <summary>
	/// Indexed by numOfAttack, with round 0 using Middle, 1 using Top and 2 using Bottom. These are
	/// the rounds in which the average, top and nether heads can reflect.
	/// </summary>
	private string[] mirrorNames = new string[] {"Mirror Point Middle", "Mirror Point Top", "Mirror Point Bottom"};
	private GameObject mirror;
	private GameObject currentMirrorPoint;
	
	private int numOfAttack;
	
	private SkeletonAnimation graphix;
	private Object fireballPrefab;
	
	private Vector3 headsHelth = new Vector3(1f, 1f, 1f);
	/// <summary>
	/// 0 means every fireball targets bob. showMirror sets 1 for mirror mode, and nextAttack resets
	/// it to 0.
	/// </summary>
	private int currentAttackMode;
	private string currentBobPosition;
	
	/// <summary>
	/// Set by addFireball on a mirror hit. It ends the mirror-mode loop and stops showMirror from
	/// being scheduled again.
	/// </summary>
	private bool toStopThisAttackCircle;
	
	public LevelDragonBoss() {}
	
	public override void configurate() {
		base.configurate();
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		
		bobTriggerTop = GameObject.Find("Dragon Trigger Top").GetComponent<LevelTrigger>();
		bobTriggerMiddle = GameObject.Find("Dragon Trigger Middle").GetComponent<LevelTrigger>();
		bobTriggerBottom = GameObject.Find("Dragon Trigger Bottom").GetComponent<LevelTrigger>();
		bobTriggerTop.onBobEnter_evnt += onBobTriggerTopEnter;
		bobTriggerMiddle.onBobEnter_evnt += onBobTriggerMiddleEnter;
		bobTriggerBottom.onBobEnter_evnt += onBobTriggerBottomEnter;
		
		mirror = GameObject.Find("mirror");
		mirror.SetActive(false);
		
		fireballPrefab = Resources.Load("prefabs/level/unique_objects/Fireball");
		
		// The first round begins 3 s after setup.
		Invoke("untargetFire", 3f);
	}
	
	private void untargetFire() {
		attackAll();
	}
	
	private void onBobTriggerTopEnter(Collider2D collider_in) {
		// Zones are recorded under the head names ("top", "average", "nether") so addFireball can
		// compare them directly.
		currentBobPosition = "top";
	}
	
	private void onBobTriggerMiddleEnter(Collider2D collider_in) {
		currentBobPosition = "average";
	}
	
	private void onBobTriggerBottomEnter(Collider2D collider_in) {
		currentBobPosition = "nether";
	}
	
	private void attackAll() {	
		StartCoroutine("attackAllActions");
	}
	
	IEnumerator attackAllActions() {
		switch(numOfAttack) {
			case 0:
				numOfAttacksBeforeMirror = numOfAttacksBeforeMirrorOne;
				break;
			case 1:
				numOfAttacksBeforeMirror = numOfAttacksBeforeMirrorTwo;
				break;
			case 2:
				numOfAttacksBeforeMirror = numOfAttacksBeforeMirrorThree;
				break;
		}
				
		int headNumOfAttack = 0;
		int numOfRepeat = 0;
		while(true) {
			// Top fires in rounds 0 and 1, average only in round 0, and nether in all three, so a
			// round-0 volley has three shots and round 2 has one. Skipped heads still cost an
			// attackEveryHeadDelay wait.
			if(headNumOfAttack == 0) {
				if(numOfAttack <= 1) {
						attack("top");
				}
			} else if(headNumOfAttack == 1) {
				if(numOfAttack == 0){
					attack("average");
				}
			} else if(headNumOfAttack == 2) {
				if(numOfAttack <= 2) {
					attack("nether");
				}
			} else {
					if(currentAttackMode == 1) {
						headNumOfAttack = -1;
						// The wait at the loop end adds attackEveryHeadDelay, so the total pause
						// equals attackDelayWhenMirror. This mode repeats until a fireball hits
						// the mirror.
						yield return new WaitForSeconds(attackDelayWhenMirror - attackEveryHeadDelay);
						if(toStopThisAttackCircle)  break;
					} else {
						// With numOfAttacksBeforeMirror at 2, the first volley raises numOfRepeat
						// from 0 to 1 and the second one breaks, giving two volleys. Each pause
						// totals attackDelay.
						if (numOfRepeat < numOfAttacksBeforeMirror - 1) {
							numOfRepeat++;
							headNumOfAttack = -1;
							yield return new WaitForSeconds(attackDelay - attackEveryHeadDelay);
						} else {
							break;
						}
					}
			}
			yield return new WaitForSeconds(attackEveryHeadDelay);
			headNumOfAttack++;
		}
		
		idle();
		// Only the normal-mode exit schedules the mirror. After a mirror hit, the dragon idles
		// until attacked is called.
		if(!toStopThisAttackCircle) Invoke("showMirror", 3f);
	}
	
	private void attack(string headName_in) {
		setState("attacks_" + headName_in, false, false);
		// idle returns the dragon to "static" when the attack animation completes.
		graphix.state.Complete += idle;
		PlaySound("Dragon_Fire");
		addFireball(headName_in);
	}
	
	private void addFireball(string headName_in) {
		// The fireball spawns at the child of "Fireball Generation Points" named after the head.
		GameObject fire = Instantiate(fireballPrefab, transform.Find("Fireball Generation Points").Find(headName_in).position, Quaternion.identity) as GameObject;
		fire.name = "Fireball";
		if(currentAttackMode == 0) {
			fire.GetComponent<LevelDragonsFireball>().go(GameObject.Find("bob").transform.position, false);
		} else {
			bool isRightAttack = false;
			switch(headName_in) {
				case "top":
					// Only the round's own head reflects, and only when bob is in that head's
					// zone. For example, in round 1 with bob in "top", the top shot goes to the
					// mirror, while the nether shot still targets bob.
					if(numOfAttack == 1) {
						isRightAttack = (currentBobPosition == headName_in);
					}
					break;
					
				case "average":
					if(numOfAttack == 0) {
						isRightAttack = (currentBobPosition == headName_in);
					}
					break;
					
				case "nether":
					if(numOfAttack == 2) {
						isRightAttack = (currentBobPosition == headName_in);
					}
					break;
			}
			
			if(isRightAttack) {
				toStopThisAttackCircle = true;
				fire.GetComponent<LevelDragonsFireball>().go(GameObject.Find(mirrorNames[numOfAttack]).transform.position, true);
			} else {
				fire.GetComponent<LevelDragonsFireball>().go(GameObject.Find("bob").transform.position, false);
			}
		}
	}
	
	private void showMirror() {
		mirror.SetActive(true);
		currentMirrorPoint = GameObject.Find(mirrorNames[numOfAttack]);
		currentAttackMode = 1;
		StartCoroutine("mirrorMoveToShow");
	}
	
	IEnumerator mirrorMoveToShow() {
		// The mirror starts 5 above its point, or 3 below in round 2 (5 - 8), then slides in at
		// mirrorMovingSpeed units per second.
		mirror.transform.position = currentMirrorPoint.transform.position + new Vector3(0f, 5f);
		if(numOfAttack == 2) {
			mirror.transform.position += new Vector3(0f, -8f);
		}
		while(true) {
			mirror.transform.position = Vector3.MoveTowards(mirror.transform.position, currentMirrorPoint.transform.position, Time.deltaTime * mirrorMovingSpeed);
			if (mirror.transform.position == currentMirrorPoint.transform.position) 
				break;
			yield return Time.deltaTime;
		};
		Invoke("attackAll", delayAfterMirrorShowed);
	}
	
	private void hideMirror() {
		StartCoroutine("mirrorMoveToHide");
	}
	
	IEnumerator mirrorMoveToHide() {
		// Subtracting (0, -4) puts the exit target 4 above the point. In round 2 it is 12 above.
		Vector3 targetPoint = currentMirrorPoint.transform.position - new Vector3(0f, -4f);
		if(numOfAttack == 2) {
			targetPoint += new Vector3(0f, 8f);
		}
		while(true) {
			mirror.transform.position = Vector3.MoveTowards(mirror.transform.position, targetPoint, Time.deltaTime * mirrorMovingSpeed);
			if (mirror.transform.position == targetPoint) 
				break;
			yield return Time.deltaTime;
		};
		mirror.SetActive(false);
	}
	
	/// <summary>
	/// Defaulted parameters let idle serve both as a Complete handler and as a direct call.
	/// Removing a handler that is not attached leaves the event unchanged.
	/// </summary>
	private void idle(Spine.AnimationState state = null, int trackIndex = 0, int loopCount = 0) {
		graphix.state.Complete -= idle;
		setState("static", true, false);
		graphix.state.Complete -= idle;
	}
	
	
	
	public void attacked() {
		NotificationCenter.getI.postNotification("dragon_attacked", this);
		// This stops the coroutine only because it was started through the same string name.
		StopCoroutine("attackAllActions");
		if(numOfAttack < 2) {
			setState("retreats", false, false);
			// The broken skin is applied before numOfAttack advances, so it reflects the round
			// just lost.
			checkSkinAfterAttacked();
			graphix.state.Complete += waspsAttack;
		} else {
			checkSkinAfterAttacked();
			PlaySound("Dragon_Death");
			setState("disappears_beaten", false, false);
			Invoke("completeLevel", 4f);
		}
	}
	
	private void returnsAfterWasps() {
		Destroy(currentWaspWave);
		setState("returns_to_scene", false, false);
		graphix.state.Complete += nextAttack;
	}
	
	private void nextAttack(Spine.AnimationState state, int trackIndex, int loopCount) {
		graphix.state.Complete -= nextAttack;
		idle();
		numOfAttack++;
		currentAttackMode = 0;
		toStopThisAttackCircle = false;
		attackAll();
	}
	
	private void waspsAttack(Spine.AnimationState state, int trackIndex, int loopCount) {
		// This runs when "retreats" completes: the mirror leaves, and the wasps follow after
		// waspAttackDelay.
		hideMirror();
		Invoke("delayedWaspAttack", waspAttackDelay);
		graphix.state.Complete -= waspsAttack;
	}
		
	private void delayedWaspAttack() {
		PlaySound("Bee_FlyingOutFromHive");
		setState("bumblebee_flight", true, false);
		// Round 0 uses "Wasps Wave One", and round 1 uses "Wasps Wave Two".
		currentWaspWave = (numOfAttack == 0) ? transform.parent.Find("Wasps Wave One").gameObject : transform.parent.Find("Wasps Wave Two").gameObject;
		currentWaspWave.SetActive(true);
		for(int i = 0; i < currentWaspWave.transform.childCount; i++) {
			// Each child of the wave holds one "bumblebee(Clone)", and its end-of-path event is
			// bound here.
			LevelBumblebee wasp = currentWaspWave.transform.GetChild(i).Find("bumblebee(Clone)").GetComponent<LevelBumblebee>();
			wasp.onRemoveOnEndPath += onWaspWayCompleted;
		}
	}
	
	private void onWaspWayCompleted(LevelBumblebee bumblebee_in) {
		// The dragon returns when the reporting wasp's wave holds a single child, meaning that
		// wasp is the last one left.
		if(bumblebee_in.transform.parent.parent.childCount == 1)  returnsAfterWasps();
	}
	
	private void completeLevel() {
		// Resets bob's flip and flight state and leaves the flying form, then makes bob kinematic
		// before the scripted fall 0.5 s later.
		GameObject.Find("bob").GetComponent<BobController>().isFlipped = false;
		GameObject.Find("bob").GetComponent<BobController>().bob.skeleton.flipX = false;
		GameObject.Find("bob").GetComponent<BobController>().bobFly.isReversed = false;
		GameObject.Find("bob").GetComponent<BobController>().bob.loop = false;
		GameObject.Find("bob").GetComponent<BobController>().stopBobofly();
		GameObject.Find("bob").GetComponent<BobController>().fromBobofly(null);
		SetKinematic(GameObject.Find("bob").GetComponent<BobController>().GetComponent<Rigidbody2D>());		
		PlaySound("Bob_TransformToSnail");
		Invoke("bobFall", 0.5f);
	}
	
	private void bobFall() {
		GameObject.Find("bob").GetComponent<BobController>().changeState("falls", false);
		// Each End handler in this chain removes itself. falls is followed by a 3-unit shift
		// right, then disappearance, and finally "level_completed".
		GameObject.Find("bob").GetComponent<BobController>().bob.state.End += onBobFalled;
	}
	
	private void onBobFalled(Spine.AnimationState state, int trackIndex)
	{
		GameObject.Find("bob").transform.position += new Vector3(3f, 0f, 0f);
		GameObject.Find("bob").GetComponent<BobController>().bob.state.End -= onBobFalled;
		GameObject.Find("bob").GetComponent<BobController>().changeState("disappearance", false);
		GameObject.Find("bob").GetComponent<BobController>().bob.state.End += reallyCimpleteLevel;
	}
	
	private void reallyCimpleteLevel(Spine.AnimationState state, int trackIndex)
	{
		GameObject.Find("bob").GetComponent<BobController>().bob.state.End -= reallyCimpleteLevel;
		NotificationCenter.getI.postNotification("level_completed", this);
	}
	
	private void checkSkinAfterAttacked() {
		// Skins follow the rounds: "broken_average", then "broken_top_&_average", then
		// "broken_all". Reset applies the new skin.
		if(numOfAttack == 0) graphix.initialSkinName = "broken_average";
		if(numOfAttack == 1) graphix.initialSkinName = "broken_top_&_average";
		if(numOfAttack == 2) graphix.initialSkinName = "broken_all";
		graphix.Reset();
	}
	
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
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
