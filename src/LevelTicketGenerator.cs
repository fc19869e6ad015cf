/*
 * Runs a ticket dispenser. The ticket object is parked, invisible and kinematic, at a generation
 * point while an "appearance" animation plays, and once that animation completes the button may
 * release it. Pressing the button makes the ticket fall and freezes the animation; when the ticket
 * later enters the trigger, it is parked again and the cycle restarts.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class LevelTicketGenerator : LevelObject {

	private SkeletonAnimation graphix;
	private BaseUIItem button;
	private GameObject ticket;
	private Vector3 returnPosition;

	private ColliderExtension trigger;

	private bool isReady = false;

	public LevelTicketGenerator()
	{

	}

	public override void configurate()
	{
		base.configurate();

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;
		button = transform.Find("button").GetComponent<BaseUIItem>();
		button.onPressed_evnt += addTicket;
		ticket = GameObject.Find("ticket");

		returnPosition = transform.Find("generation_point").position;
		generateTicket();
	}

	/// <summary>
	/// Matches by the grandparent's name, so any child collider of the ticket restarts the cycle.
	/// </summary>
	private void onTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.transform.parent.parent.name == "ticket")
		{
			generateTicket();
		}
	}

	void generateTicket()
	{
		SetKinematic(ticket.GetComponent<LevelItem>().rigidbodyObject.GetComponent<Rigidbody2D>());
		ticket.transform.Find("graphics").gameObject.SetActive(false);
		ticket.transform.position = new Vector3(returnPosition.x, returnPosition.y, ticket.transform.position.z);
		// Restarted even when it is the animation already set, so that it completes again.
		setState("appearance", false, true);

		graphix.timeScale = 1;
		// isReady only turns true after this completion, so presses during the animation are
		// ignored.
		graphix.state.Complete += ticketIsReady;
	}

	void ticketIsReady(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		graphix.state.Complete -= ticketIsReady;
		isReady = true;
	}

	void addTicket(BaseUIItem button_in)
	{
		if (isReady)
		{
			ticket.GetComponent<LevelItem>().rigidbodyObject.GetComponent<Rigidbody2D>().isKinematic = false;
			ticket.transform.Find("graphics").gameObject.SetActive(true);
			isReady = false;
			// "appearance" is already set, so this returns without restarting; timeScale 0 then
			// freezes it until the next generateTicket sets it back to 1.
			setState("appearance", false);
			graphix.timeScale = 0;
		}
	}

	void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		if (graphix.AnimationName == name_in && !isHard) {
			return;
		}
		graphix.gameObject.SetActive (false);
		bool aflip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset ();
		graphix.skeleton.flipX = aflip;
		graphix.gameObject.SetActive (true);
	}
}
