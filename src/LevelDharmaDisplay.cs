/*
 * Runs a three-digit counter that counts down from 108, one step every speedCounting seconds. The
 * sequence starts when the count reaches 0 or the touch zone is tapped. It plays the one-shot
 * "counting_numbers" animation, and when that completes the counter climbs back to 108 at one step
 * per 0.03 s. After a 0.5 s pause, repeat restores the looping "static_figures" and restarts the
 * countdown. showNumbers is the shared flag that halts the countdown and blocks taps while the
 * sequence runs.
 */
using UnityEngine;

public class LevelDharmaDisplay : LevelObject {
	private SkeletonAnimation graphix;
	private tk2dUIItem touchZone;
	private tk2dTextMesh counter;
	private bool showNumbers;
	/// <summary>
	/// The count moves only between 0 and 108: it is lowered while above 0 and raised only until it
	/// reaches 108.
	/// </summary>
	private int count = 108;
	
	public float delayToReset = 1f;
	public float speedCounting = 0.3f;
	
	public LevelDharmaDisplay() {}
	
	public override void configurate() {
		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		touchZone = transform.Find("touch_zone").GetComponent<tk2dUIItem>();
		counter = transform.Find("counter").GetComponent<tk2dTextMesh>();
		base.configurate();
		touchZone.gameObject.SetActive(true);
		touchZone.OnDown += onMouseDown;
		
		// Starts the self-rescheduling countdown, and each UpdateTimer call queues the next one.
		Invoke("UpdateTimer", speedCounting);
	}
	
	public void onMouseDown() {
		// Ignores taps while the sequence is running.
		if(showNumbers)
			return;
		touchZone.OnDown -= onMouseDown;
		showNumbers = true;
		showDharmaNumbers();
	}
	
	void UpdateTimer()
	{
		// Once showNumbers is set, UpdateTimer neither counts nor reschedules, so the countdown
		// stops until repeat calls it again.
		if (count == 0 && !showNumbers)
		{
			showNumbers = true;
			showDharmaNumbers();
		}
		else if( !showNumbers )
		{
			count--;
			// Pads to three digits: 42 shows "042", 7 shows "007", 0 shows "000" and 108 shows
			// "108".
			if (count<100 && count >9)
			{
				counter.text = "0" + count.ToString();
			}
			else if (count < 10)
			{
				counter.text = "00" + count.ToString();
			}
			else 
			{
				counter.text = count.ToString();
			}
			
			Invoke("UpdateTimer", speedCounting);
		}
	}
	
	private void showDharmaNumbers() {
		setState("counting_numbers", false, false);
		
		// The handler removes itself on the first Complete, so each run counts back up only once.
		graphix.state.Complete += resetToStandart;
	}
	
	private void resetToStandart( Spine.AnimationState state, int trackIndex, int loopCount ) {
		graphix.state.Complete -= resetToStandart;
		Invoke("RecountNumbers", 0.1f);
	}
	
	private void RecountNumbers()
	{
		// Reaching 108 ends the climb. From a tap at 50, the climb takes 58 steps of 0.03 s, about
		// 1.74 s.
		if (count == 108)
		{
			Invoke("repeat", 0.5f);
		}
		else
		{
			count++;
			if (count<100 && count >9)
			{
				counter.text = "0" + count.ToString();
			}
			else if (count < 10)
			{
				counter.text = "00" + count.ToString();
			}
			else 
			{
				counter.text = count.ToString();
			}
			
			Invoke("RecountNumbers", 0.03f);
		}
	}
	
	private void repeat() {
		setState("static_figures", true, false);
		showNumbers = false;
		Invoke("UpdateTimer", speedCounting);
		// A countdown that ran out by itself left the tap bound, so it is bound once.
		touchZone.OnDown -= onMouseDown;
		touchZone.OnDown += onMouseDown;
	}
	
	private void setState(string name_in, bool isLoop_in = true, bool isHard = false) {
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
