/// <summary>
/// Watches what enters it. Bob's sensor flattens Bob and fails the level one second later. Ground
/// contact schedules a call, one second later, that posts the parent platform's first own event
/// unless failure has begun.
/// </summary>
public class LevelPressTrigger : LevelTrigger {

	private BobController bob;


	private bool isFail;

	protected override void onColliderEnter(UnityEngine.Collider2D collider_in) {

		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob") {

			bob = collider_in.transform.parent.GetComponent<BobController>();
			bob.changeState("flattened", false);
			bob.IsKinematic = true;

			PlaySound("Bob_Flatten2");

			isFail = true;
			Invoke ("fail", 1);
		} else if(collider_in.transform.parent.parent.name == "ground") {
			// Cancelling first restarts the one-second delay on every ground contact.
			CancelInvoke("callToReturn");
			Invoke("callToReturn", 1f);
			
		}

	}

	private void fail() {
		bob.levelFailed(3.0f);
	}

	private void callToReturn() {

		if(isFail)
			return;

		NotificationCenter.getI.postNotification(transform.parent.GetComponent<LevelMovablePlatform>().levelItem.ownEvents[0], this);
	}
}
