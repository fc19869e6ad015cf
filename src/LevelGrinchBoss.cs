/*
 * Runs a three-wave boss fight against a Spine-animated Grinch. configurate looks up the buttons,
 * door and wave objects by name, hides every wave, hooks the buttons and the "outportal"
 * notification, then plays the greeting. When the greeting finishes, sitting calls showWave, which
 * frees bob and shows the wave; two seconds later openDoor adds the bumblebees. A button press on
 * wave 1 or 2 arms isNextWave, and the next "outportal" notification clears that wave and shows
 * the next one. A press on wave 3 starts a timed finale of ice crashes, wasps and crying
 * animations that ends by posting "level_completed".
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGrinchBoss : LevelObject
{
    /// <summary>
    /// Spine skeleton on the child "graphics"; every animation change goes through setState.
    /// </summary>
    SkeletonAnimation graphix;
    LevelPhysicsButton buttonOne;
    LevelPhysicsButton buttonTwo;
    LevelPhysicsButton buttonThree;
    LevelTiledDoorSwitch door;
	GameObject waveOne;
    GameObject waveTwo;
    GameObject waveThree;
	GameObject bumblebeeWaveOne;
    GameObject bumblebeeWaveTwoOne;
    GameObject bumblebeeWaveTwoTwo;
    GameObject bumblebeeWaveThree;
    GameObject flowerKillerWaveThree;
    LevelTrigger waveEndedTriggerOne;
    LevelTrigger waveEndedTriggerTwo;
    /// <summary>
    /// One-based wave index, 1 to 3, that decides which wave and bumblebee objects are toggled;
    /// only nextWave increases it.
    /// </summary>
    public int currentWave = 1;
    /// <summary>
    /// Set by a non-final hit and cleared by OutInPortal, so each hit lets exactly one portal exit
    /// advance the wave.
    /// </summary>
    bool isNextWave;
    /// <summary>
    /// Activated at the second ice crash and then sent toward the Grinch in WaspBeatGrinch.
    /// </summary>
    public List<LevelWasp> wasps;
    public GameObject Cloud;
    /// <summary>
    /// Delays in seconds after the final hit; with the defaults the first cube breaks at 0.3 s and
    /// the rest at 1.45 s.
    /// </summary>
    public float time_first_cube_crash = 0.3f;
	public float time_second_cube_crash = 1.45f;
    /// <summary>
    /// Seconds between the start of the fixed crying loop and posting "level_completed".
    /// </summary>
    public float FinalTimer;

    public override void configurate()
    {
        base.configurate();

        // SetGrinchSkin changes slot attachment names in the skeleton data, so Reset and Update
        // rebuild and pose the skeleton with them before the greeting plays.
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        SetGrinchSkin();
		graphix.Reset();
        graphix.Update();

        buttonOne = GameObject.Find("Grinch Button 1").GetComponent<LevelPhysicsButton>();
        buttonTwo = GameObject.Find("Grinch Button 2").GetComponent<LevelPhysicsButton>();
		buttonThree = GameObject.Find("Grinch Button 3").GetComponent<LevelPhysicsButton>();
        // All three buttons share one handler, and each unhooks itself after its first press, so
        // each button can count for one hit.
        buttonOne.onPressed_evnt += onButtonPressed;
        buttonTwo.onPressed_evnt += onButtonPressed;
        buttonThree.onPressed_evnt += onButtonPressed;

        door = transform.parent.Find("door").GetComponent<LevelTiledDoorSwitch>();

		// GameObject.Find only returns active objects, so each wave is found first and hidden
		// second; reversing that order would make a later Find return null.
		waveOne = GameObject.Find("wave_1");
        waveOne.SetActive(false);
        waveTwo= GameObject.Find("wave_2");
        waveTwo.SetActive(false);
        waveThree = GameObject.Find("wave_3");
        waveThree.SetActive(false);

		bumblebeeWaveOne = GameObject.Find("Bumblebee Wave 1");
        bumblebeeWaveOne.SetActive(false);

        bumblebeeWaveTwoOne = GameObject.Find("Bumblebee WaveTwo 1");
        bumblebeeWaveTwoOne.SetActive(false);
        bumblebeeWaveTwoTwo = GameObject.Find("Bumblebee WaveTwo 2");
        bumblebeeWaveTwoTwo.SetActive(false);

        bumblebeeWaveThree = GameObject.Find("Bumblebee Wave 3");
        bumblebeeWaveThree.SetActive(false);
        flowerKillerWaveThree = GameObject.Find("Flower Killer Wave 3");
        flowerKillerWaveThree.SetActive(false);

        // Matched by the removal in OnDestroy, so a destroyed boss stops receiving portal
        // notifications.
        NotificationCenter.getI.addCallback("outportal", OutInPortal);

        greeting();
    }

    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("outportal", OutInPortal);
    }

    void greeting()
    {
		setState("Grinch_greeting", false);
        // Complete fires when the one-shot greeting ends; sitting unhooks itself, so it runs only
        // once.
        graphix.state.Complete += sitting;
    }

    void sitting(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= sitting;
        setState("Grinch_sitting");
        showWave();
    }

    void openDoor()
    {
        // Skips the switch when the door is already open, for example if it is still open from an
        // earlier wave.
        if (!door.isOpened)
        {
            door.switchDoor(this);
        }

        // Each wave adds its own bumblebees: one group on wave 1, two on wave 2, and bumblebees
        // plus the flower killer on wave 3.
        if (currentWave == 1)
        {
            bumblebeeWaveOne.SetActive(true);
			}
        else if (currentWave == 2)
        {
            bumblebeeWaveTwoOne.SetActive(true);
            bumblebeeWaveTwoTwo.SetActive(true);
			}
        else if (currentWave == 3)
        {
            bumblebeeWaveThree.SetActive(true);
            flowerKillerWaveThree.SetActive(true);
        }
    }

    void showWave()
    {
        // Releases bob for play; the final hit blocks him again.
        GameObject.Find("bob").GetComponent<Rigidbody2D>().isKinematic = false;
        GameObject.Find("bob").GetComponent<BobController>().isBlocked = false;

        if (currentWave == 1)
            waveOne.SetActive(true);
        else if(currentWave == 2)
			waveTwo.SetActive(true);
        else if(currentWave == 3)
			waveThree.SetActive(true);

		// The door opens and the bumblebees appear 2 s after the wave is shown.
		Invoke("openDoor", 2.0f);
    }

    void onButtonPressed(LevelPhysicsButton button)
    {
        button.onPressed_evnt -= onButtonPressed;

        attackGrinch();
    }

    void attackGrinch()
    {
        // Only the third hit starts the finale; earlier hits just prepare the next wave.
        if (currentWave == 3)
        {
            setState("Grinch_beatfinal", false);

			// Sound delays are counted from the hit: the hit at 1.0 s and the breaking ice at 1.3
			// s.
			DelayPlaySound("GrinchHit", 1.0f);
			DelayPlaySound("GrinchBreaksIce", 1.3f);

			if (SavesManager.getI.getCurrentSkin() == "santa")
			{
				AchievementsManager.instance.achievementUnlocked("ACHIEVEMENT_ID_PLACEHOLDER_1", 100.0f);
			}
            
            // finalAnimation runs when the one-shot "Grinch_beatfinal" ends.
            graphix.state.Complete += finalAnimation;

			GameObject.Find("bob").GetComponent<BobController>().isBlocked = true;
			Invoke("crashFirstIceblocks", time_first_cube_crash);
			Invoke("crashFinalIceblocks", time_second_cube_crash);
		}
        else
        {
            // Example: on wave 1 a press plays "Grinch_beat", closes the door and arms isNextWave.
            // The next portal exit clears wave_1 and bumblebee wave 1, sets currentWave to 2 and
            // shows wave_2.
            setState("Grinch_beat", false);
            DelayPlaySound("GrinchHit", 1.0f);
            NotificationCenter.getI.postNotification("CloseDoor", this);
            isNextWave = true;
        }
    }

    void OutInPortal(Object args)
    {
        // Portal exits that come before a hit, or repeat after one, are ignored.
        if (!isNextWave)
            return;

        isNextWave = false;
        nextWave();
    }

    void nextWave()
    {
        // Clears the wave before the increment, because killCurrentWave picks its objects by
        // reading currentWave.
        killCurrentWave();

        currentWave++;
		setState("Grinch_sitting");
		showWave();
    }

    void killCurrentWave()
    {
		// Only waves 1 and 2 reach this point, because the wave-3 hit never sets isNextWave.
		GameObject currentWaveGameObject = (currentWave == 1) ? waveOne : waveTwo;

        // Destroy takes effect after the current frame, so childCount and the child indexes stay
        // stable while the loop runs.
        for(int i = 0; i < currentWaveGameObject.transform.childCount; i++)
        {
            Transform packageTransform = currentWaveGameObject.transform.GetChild(i);

            for (int j = 0; j < packageTransform.childCount; j++)
            {
                Transform iceCube = packageTransform.GetChild(j);

                // Children named with "icecube" lose their wasp and are broken through
                // LevelIcecube; every other child of a package is destroyed outright.
                if (iceCube.name.Contains("icecube"))
                {
                    if (iceCube.Find("wasp(Clone)") != null)
                        Destroy(iceCube.Find("wasp(Clone)").gameObject);

                    iceCube.GetComponent<LevelIcecube>().isWithWasp = false;

                    iceCube.GetComponent<LevelIcecube>().breakIcecube();

                    continue;
                }

                Destroy(iceCube.gameObject);
            }
        }

        if (currentWave == 1)
        {
            bumblebeeWaveOne.SetActive(false);
		}
        else if (currentWave == 2)
        {
            bumblebeeWaveTwoOne.SetActive(false);
            bumblebeeWaveTwoTwo.SetActive(false);
        }
    }

    void crashFirstIceblocks()
    {
        // Skips the crash when this cube is no longer under pack_1; if it is there, it must
        // contain a "wasp(Clone)" child.
        if (waveThree.transform.Find("pack_1").Find("icecube_crash_5") != null)
        {
            Destroy(waveThree.transform.Find("pack_1").Find("icecube_crash_5").Find("wasp(Clone)").gameObject);

            waveThree.transform.Find("pack_1").Find("icecube_crash_5").GetComponent<LevelIcecube>().isWithWasp = false;
            waveThree.transform.Find("pack_1").Find("icecube_crash_5").GetComponent<LevelIcecube>().breakIcecube();
        }
    }
    
    void crashFinalIceblocks()
    {
        // The Grinch's wasps become active at the same moment the remaining cubes break.
        WaspUnfreezeGrinch();

        if (waveThree.transform.Find("pack_1").Find("icecube_crash_on_final") != null)
        {
            Destroy(waveThree.transform.Find("pack_1").Find("icecube_crash_on_final").Find("wasp(Clone)").gameObject);

            waveThree.transform.Find("pack_1").Find("icecube_crash_on_final").GetComponent<LevelIcecube>().isWithWasp = false;
            waveThree.transform.Find("pack_1").Find("icecube_crash_on_final").GetComponent<LevelIcecube>().breakIcecube();
        }
        // These two cubes are broken without removing a wasp first; the other cubes have their
        // wasp destroyed and isWithWasp cleared.
        if (waveThree.transform.Find("pack_2").Find("icecube_crash_1") != null)
        {
            waveThree.transform.Find("pack_2").Find("icecube_crash_1").GetComponent<LevelIcecube>().breakIcecube();
        }
        if (waveThree.transform.Find("pack_1").Find("icecube_crash_2") != null)
        {
            waveThree.transform.Find("pack_1").Find("icecube_crash_2").GetComponent<LevelIcecube>().breakIcecube();
        }
        if (waveThree.transform.Find("pack_2").Find("icecube_crash_4") != null)
		{
			Destroy(waveThree.transform.Find("pack_2").Find("icecube_crash_4").Find("wasp(Clone)").gameObject);

            waveThree.transform.Find("pack_2").Find("icecube_crash_4").GetComponent<LevelIcecube>().isWithWasp = false;
            waveThree.transform.Find("pack_2").Find("icecube_crash_4").GetComponent<LevelIcecube>().breakIcecube();
        }
        if (waveThree.transform.Find("pack_2").Find("icecube_crash_3") != null)
        {
            Destroy(waveThree.transform.Find("pack_2").Find("icecube_crash_3").Find("wasp(Clone)").gameObject);

            waveThree.transform.Find("pack_2").Find("icecube_crash_3").GetComponent<LevelIcecube>().isWithWasp = false;
            waveThree.transform.Find("pack_2").Find("icecube_crash_3").GetComponent<LevelIcecube>().breakIcecube();
        }
    }

    void finalAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= finalAnimation;
        // Sends the wasps in once the final beat animation finishes.
        WaspBeatGrinch();
    }

    void finalLoopedAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= finalLoopedAnimation;
        setState("Grinch_crying_fixated");

        // Ends the level FinalTimer seconds after the fixed crying loop starts.
        Invoke("LevelCompleted", FinalTimer);
    }

    void WaspUnfreezeGrinch()
    {
        foreach (var wasp in wasps)
            wasp.gameObject.SetActive(true);
    }

    void WaspBeatGrinch()
    {
        // Every wasp is sent to the same fixed world point near the Grinch.
        foreach (var wasp in wasps)
			wasp.ToGrinch(new Vector3(5.51f, 1.13f, -7.0f));

        Cloud.SetActive(true);
        // HideCloud runs 2 s after the cloud appears and starts the one-shot crying animation,
        // whose end triggers finalLoopedAnimation.
        Invoke("HideCloud", 2.0f);
    }

    void ActivateCloud()
    {
    }

    void HideCloud()
    {
        setState("Grinch_crying", false);
        graphix.state.Complete += finalLoopedAnimation;
	}

    void LevelCompleted()
    {
        NotificationCenter.getI.postNotification("level_completed", this);
    }

    void SetGrinchSkin()
    {
		// Changes the default attachment per slot in the skeleton data; the changes show only
		// after the skeleton is rebuilt, as Reset does in configurate.
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_210").AttachmentName = "parts/hamster/hamster_28";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_25").AttachmentName = "parts/hamster/hamster_24";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_14").AttachmentName = "parts/hamster/hamster_14";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_22").AttachmentName = "parts/hamster/hamster_2";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_2").AttachmentName = "parts/hamster/hamster_2";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_23").AttachmentName = "parts/hamster/hamster_23";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_62").AttachmentName = "parts/hamster/hamster_6";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_6").AttachmentName = "parts/hamster/hamster_6";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_382").AttachmentName = "parts/hamster/hamster_39";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_382").AttachmentName = "parts/hamster/hamster_39";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_19").AttachmentName = "parts/hamster/hamster_21";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_362").AttachmentName = "parts/hamster/hamster_44";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_38").AttachmentName = "parts/hamster/hamster_39";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_36").AttachmentName = "parts/hamster/hamster_44";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_43").AttachmentName = "parts/hamster/hamster_43";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_5").AttachmentName = "parts/hamster/hamster_41";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_4").AttachmentName = "parts/hamster/hamster_40";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_42").AttachmentName = "parts/hamster/hamster_43";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_52").AttachmentName = "parts/hamster/hamster_41";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_44").AttachmentName = "parts/hamster/hamster_40";
		graphix.skeleton.Data.FindSlot("parts/hamster/hamster_14").AttachmentName = "parts/hamster/hamster_14";
    }

    /// <summary>
    /// Restarts the skeleton on the named animation. Without isHard, a call naming the animation
    /// already set does nothing.
    /// </summary>
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        // The graphics object is disabled while the animation is swapped and enabled again at the
        // end.
        graphix.gameObject.SetActive(false);

        // Reset rebuilds the skeleton and would lose the horizontal flip, so the flip is saved
        // here and restored after the Reset.
        bool isFlipped = graphix.skeleton.flipX;

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();

        graphix.skeleton.flipX = isFlipped;

        graphix.gameObject.SetActive(true);
    }
}
