/*
 * An ice block the player breaks by tapping. configurate holds the cube's Spine animation at its
 * start, and can show a snow layer that blocks breaking until its animation raises the show_cube
 * event. When isWithWasp is set, it also finds a frozen wasp child. A tap on an unblocked cube
 * plays a sound, counts toward an achievement, removes the touch zone, disables the first
 * collider, frees the wasp and starts the break animation. When that animation completes, the
 * configured event is posted and the cube is destroyed. ExecuteInEditMode makes Unity run its
 * messages in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelIcecube : LevelObject
{
	public const int EVENT_TO_SEND = 0;

	// Wasp
	private LevelWasp wasp;
	public bool isWithWasp;

	//Spine
	SkeletonAnimation skeletonGraphics;
	SkeletonAnimation skeletonSnowOnCubeAnimation;

	public bool ShowSnowOnCube;
	/// <summary>
	/// Flips on each tap, so the snow sound plays on the first tap and every second tap after it.
	/// </summary>
	private bool isPlayedSnow;

	// Block
	private bool isBlock; // Когда isBlock = false, то можно ломать ледяной куб, когда isBlock = true, то нельзя ломать ледяной куб

	// Touch
	private tk2dUIItem      touchZone;

	public LevelIcecube () : base(){}

	public override void configurate(){
		base.configurate ();
		(transform.Find ("graphics").gameObject).SetActive (true);
		skeletonGraphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		// timeScale 0 holds the cube at its first frame until breakIcecube sets it to 1.
		skeletonGraphics.timeScale = 0;
		skeletonGraphics.Reset ();
		if (ShowSnowOnCube) 
		{
			isBlock = true;
			skeletonSnowOnCubeAnimation = transform.Find("SnowOnCubeAnim").GetComponent<SkeletonAnimation>();
			(skeletonSnowOnCubeAnimation.gameObject).SetActive (true);
			skeletonSnowOnCubeAnimation.timeScale = 0;
			skeletonSnowOnCubeAnimation.Reset ();
			// This handler clears isBlock when the snow animation raises show_cube.
			skeletonSnowOnCubeAnimation.state.Event += onEventSnow;
		} 
			else 
		{
			isBlock = false;
			ShowSnowOnCube = false;
			if(transform.Find("SnowOnCubeAnim"))
			{
				skeletonSnowOnCubeAnimation = transform.Find("SnowOnCubeAnim").GetComponent<SkeletonAnimation>();
				if (skeletonSnowOnCubeAnimation != null)
					(skeletonSnowOnCubeAnimation.gameObject).SetActive(false);
				skeletonSnowOnCubeAnimation = null;
			}

		}
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		touchZone.OnDown += breakIcecube;
		if (isWithWasp) {
			wasp = transform.Find ("wasp(Clone)").GetComponent<LevelWasp>();
			if (wasp == null)
				Debug.LogError ("AddWaspToChild");
		}
	}

	public void breakIcecube(){
		if (ShowSnowOnCube) {
			if (!isPlayedSnow) {
				// Next(0, 2) returns 0 or 1, and 1 picks the first sound.
				int rand = new System.Random ().Next (0, 2);
				if (rand >= 1)
					PlaySound ("SnowIsRemoved");
				else
					PlaySound ("SnowIsRemoved2");
			}
			isPlayedSnow = !isPlayedSnow;
			skeletonSnowOnCubeAnimation.timeScale = 1f;
		}


		// While the snow still blocks, a tap only advances the snow, and the cube breaks on a
		// later tap.
		if (!isBlock) {
			int rand = new System.Random ().Next (0, 2);
			if (rand >= 1)
				PlaySound ("SndSnowBlock2");
			else
				PlaySound ("SndSnowBlock");
			AchievementsManager.instance.CounterToAchievements ("Ice_Blocks_200_Times");
			// The touch zone is destroyed so no further taps arrive.
			Destroy (transform.Find ("touch_zone").gameObject);
			if (touchZone != null)
				touchZone.OnDown -= breakIcecube;

			skeletonGraphics.state.Complete += removeIcecube;
			skeletonGraphics.timeScale = 1;

			transform.Find("colliders").GetChild(0).gameObject.SetActive(false);

			if (isWithWasp && wasp != null) {
				wasp.transform.parent = GameObject.Find("level_container").transform;
				// The wasp is moved out of the cube before the cube is destroyed, and is placed
				// one unit lower in z.
				wasp.transform.position += new Vector3(0, 0, -1);
				wasp.unfrost();
			}
		}

	}
	// Снег сошёл с куба - куб можно ломать
	private void onEventSnow(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(e.Data.Name == "show_cube")
		{
			skeletonSnowOnCubeAnimation.state.Event -= onEventSnow;
			isBlock = false;
		}
	}

	private void removeIcecube(Spine.AnimationState state, int trackIndex, int loopCount){

		// The event is posted before the cube destroys itself.
		if(levelItem.sendEventsEnable[EVENT_TO_SEND] == true){
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_TO_SEND], this);
		}

		skeletonGraphics.state.Complete -= removeIcecube;
		Destroy(this.gameObject);
	}
}
