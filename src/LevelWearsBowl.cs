/*
 * Lets a bowl drop through three wear triggers in turn: on each first contact the bowl is frozen,
 * the matching wear object plays its "drops" animation once, and half a second later physics is
 * released so it falls on. When the Vacuum's collider reaches a separate trigger, the vacuum is
 * made kinematic and its colliders are switched off.
 */
using UnityEngine;
using Spine.Unity;

public class LevelWearsBowl : LevelObject {

	private LevelTrigger wear1_trigg;
	private LevelTrigger wear2_trigg;
	private LevelTrigger wear3_trigg;

	private LevelTrigger vacuumoff_trigg;


	public override void configurate()
	{
		base.configurate();

		wear1_trigg = GameObject.Find("wear1_trigg").GetComponent<LevelTrigger>();
		wear2_trigg = GameObject.Find("wear2_trigg").GetComponent<LevelTrigger>();
		wear3_trigg = GameObject.Find("wear3_trigg").GetComponent<LevelTrigger>();

		vacuumoff_trigg = GameObject.Find("OffVacuum_Trigger").GetComponent<LevelTrigger>();


		wear1_trigg.onColliderEnter_evnt += onWear1TriggerEnter;
		wear2_trigg.onColliderEnter_evnt += onWear2TriggerEnter;
		wear3_trigg.onColliderEnter_evnt += onWear3TriggerEnter;
		vacuumoff_trigg.onColliderEnter_evnt += OffVacuumTriggerEnter;
	}

	/// <summary>
	/// The wear triggers accept any collider and unsubscribe at once, so each fires at most once.
	/// </summary>
	private void onWear1TriggerEnter(Collider2D collider_in)
	{
		wear1_trigg.onColliderEnter_evnt -= onWear1TriggerEnter;
		StopPlate();
		PlaySound("pants_fall");
		playanim("wear1");
		Invoke("NextStepToGo", 0.5f);
	}

	private void onWear2TriggerEnter(Collider2D collider_in)
	{
		wear2_trigg.onColliderEnter_evnt -= onWear2TriggerEnter;
		StopPlate();
		PlaySound("pants_fall");
		playanim("wear2");
		Invoke("NextStepToGo", 0.5f);
	}

	private void onWear3TriggerEnter(Collider2D collider_in)
	{
		wear3_trigg.onColliderEnter_evnt -= onWear3TriggerEnter;
		StopPlate();
		PlaySound("pants_fall");
		playanim("wear3");
		Invoke("NextStepToGo", 0.5f);
	}

	/// <summary>
	/// Freezing all constraints as well as going kinematic holds the bowl exactly in place until
	/// NextStepToGo clears both.
	/// </summary>
	private void StopPlate()
	{
		IsKinematic = true;
		GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
	}

	private void OffVacuumTriggerEnter(Collider2D collider_in)
	{
		if (collider_in.transform.parent.parent.gameObject.name == "Vacuum") {
			vacuumoff_trigg.onColliderEnter_evnt -= OffVacuumTriggerEnter;
			SetKinematic(GameObject.Find("Vacuum").GetComponent<Rigidbody2D>());
			GameObject.Find ("Vacuum").transform.Find ("colliders").gameObject.SetActive (false);
		}
	}

	void NextStepToGo()
	{
		GetComponent<Rigidbody2D>().isKinematic = false;
		GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
	}
	/// <summary>
	/// name is a scene object's name; its graphics child restarts "drops" without looping.
	/// </summary>
	private void playanim(string name)
	{
		GameObject.Find(name).transform.Find("graphics").GetComponent<SkeletonAnimation>().AnimationName = "drops";
		GameObject.Find(name).transform.Find("graphics").GetComponent<SkeletonAnimation>().loop = false;
		GameObject.Find(name).transform.Find("graphics").GetComponent<SkeletonAnimation>().Reset();
	}
}
