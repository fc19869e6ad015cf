/*
 * Moves bob, or a fire ball, between two linked portals. The portal named "first" links to
 * secondPortal, or else to a sibling named "second", and sets the back link, so both ends know
 * each other after configurate. When bob's sensor enters, he is blocked and made kinematic, and a
 * coroutine slides him to the portal centre. When the next animation completes, the connected
 * portal places him at its centre, and he is released once the following animation completes.
 * bobIsHere on the exit portal keeps him from being sent back until his sensor leaves it.
 */
using UnityEngine;
using System.Collections;

public class LevelMagicPortal : LevelObject {
	protected ColliderExtension trigger;

	[HideInInspector] public LevelMagicPortal connectedPortal = null;

	protected BobController bob;
	protected bool bobIsHere = false;

	public bool OnlyExit;
	public bool WithoutRotation = false;
	public GameObject secondPortal = null;

	public override void configurate() {
		base.configurate();
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onColliderEnter;
		trigger.onColliderExit_evnt += onColliderExit;

		if (name == "first") {
			if (secondPortal != null) {
				connectedPortal = secondPortal.GetComponent<LevelMagicPortal>();
			} else {
				connectedPortal = transform.parent.Find("second").GetComponent<LevelMagicPortal>();
			}

			connectedPortal.connectedPortal = this;
		}
	}

	/// <summary>
	/// Ignored while bob has just arrived here, and always on exit-only portals.
	/// </summary>
	protected void onColliderEnter(Collider2D collider_in) {
		if (bobIsHere)
			return;
		
		if (OnlyExit)
			return;
		
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			bob = collider_in.transform.parent.GetComponent<BobController>();
			hide();
		}

		// A fire ball jumps to the other portal at once; both triggers are off for 0.2 seconds so
		// it is not bounced straight back.
		if (collider_in.transform.parent.parent.GetComponent<LevelGunFireBall>() != null) {
			trigger.gameObject.SetActive(false);
			connectedPortal.trigger.gameObject.SetActive(false);
			collider_in.transform.parent.parent.position = connectedPortal.transform.position; 
			this.Invoke("available", 0.2f);
		}
	}

	protected virtual void onColliderExit(Collider2D collider_in) {
		if (OnlyExit)
			return;
		
		if (collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {
			bobIsHere = false;
		}
	}

	void available() {
		trigger.gameObject.SetActive(true);
		connectedPortal.trigger.gameObject.SetActive(true);
	}

	void hide() {
		PlaySound("Portal_Into");
		
		bob.changeIsBlocked(true);
		bob.IsKinematic = true;
		StartCoroutine("moveBobToPortal");
	}

	IEnumerator moveBobToPortal() {
		Vector3 targetPoint = new Vector3(transform.position.x, transform.position.y, bob.transform.position.z);
		while (true) {
			// Moves 2 world units per second; MoveTowards lands exactly on the target, which lets
			// the equality test end the loop.
			bob.transform.position = Vector3.MoveTowards(bob.transform.position, targetPoint, Time.deltaTime*2);
			if (bob.transform.position == targetPoint) {
				break;
			}
			yield return Time.deltaTime;
		}
		bob.inMagicPortal();
		// Subscribed after inMagicPortal, so the next completed animation hands bob to the
		// connected portal; the handler unsubscribes itself so it fires once.
		bob.bob.state.Complete += showBobInConnectedPortal;
	}

	void showBobInConnectedPortal(Spine.AnimationState state, int trackIndex, int loopCount) {

		PlaySound("Portal_From");
		bob.bob.state.Complete -= showBobInConnectedPortal;
		StopCoroutine("moveBobToPortal");
		connectedPortal.show(bob);
	}

	public virtual void show(BobController bob_in) {
		bob = bob_in;
		bobIsHere = true;
		bob.outMagicPortal(WithoutRotation);
		bob.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, bob.transform.position.z);
		// Release waits for the next completed animation after outMagicPortal; bobIsFree then
		// unsubscribes, unblocks bob and restores physics.
		bob.bob.state.Complete += bobIsFree;
	}

	void bobIsFree(Spine.AnimationState state, int trackIndex, int loopCount) {
		bob.bob.state.Complete -= bobIsFree;
		bob.changeIsBlocked(false);
		bob.GetComponent<Rigidbody2D>().isKinematic = false;
		bob.go();
	}
}
