/*
 * Runs a boss that greets, then alternates between sitting and attacking while left/right button
 * notifications move it along a row of waypoints. configurate builds waypoints through the wave
 * generator, hides the graphics and starts the greeting one second later. Each finished animation
 * hands control to idle, which schedules an attack unless fireballs are out. An attack creates
 * fireballs, enables movement and posts "start_fireballs". A destroyed rocket not flagged toBoss
 * re-arms the attack, while RocketHittingBoss lowers Live and at zero plays the death sequence and
 * posts a trigger notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using Event = System.Object;
using Object = UnityEngine.Object;

public class LevelKvakerBoss : LevelObject
{
	private enum StateBoss
	{
        welcome,
        idle,
        attack,
        hit,
        dead
    }

    private StateBoss stateBoss;
    private SkeletonAnimation graphix;

    /// <summary>
    /// Counts remaining hits from 3; values 3, 2 and 1 select matching sitting and attack
    /// animations, and 0 leads to death.
    /// </summary>
    public int Live = 3;
    /// <summary>
    /// Upper bound for currentPos in the right-button handler, and the count passed to
    /// createWaypoints.
    /// </summary>
    private int MovingPoints = 5;
    private int currentPos;
    /// <summary>
    /// Delay in seconds from prepareToAttack to AttackingBob.
    /// </summary>
    [Range(1, 5)] public float TimeToAttack = 2f;


    private bool isMoving;
    private bool canAttack = true;
    /// <summary>
    /// Movement buttons are ignored until the first attack sets this.
    /// </summary>
    private bool canMoving;
    /// <summary>
    /// Keeps idle from scheduling a new attack while the current wave's fireballs exist; cleared
    /// when a rocket is destroyed or hits the boss.
    /// </summary>
    private bool fireballsCreated;
    private bool fireworksCreated;
    public float Speed = 4f;

    private LevelWaveKvakerGenerator WaveGenerator;
    private Vector3 nextPoint;

    public int GetPos => currentPos;

    public override void configurate()
    {
        base.configurate();
        
        graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();
        NotificationCenter.getI.addCallback("button_left_pressed",
            onButtonLeftPressed);
        NotificationCenter.getI.addCallback("button_right_pressed",
            onButtonRightPressed);
        NotificationCenter.getI.addCallback("destroy_rocket", onDestroyRocket);

        WaveGenerator = FindObjectOfType<LevelWaveKvakerGenerator>();
        WaveGenerator.initial();
        WaveGenerator.createWaypoints(MovingPoints);
        // Starts in the middle waypoint; with the 6 waypoints of MovingPoints 5 this is index 3.
        currentPos = Mathf.FloorToInt(WaveGenerator.Waypoint.Count / 2);
        gameObject.transform.position = new Vector3(WaveGenerator.Waypoint[currentPos],
            transform.position.y, transform.position.z);

        canMoving = false;
        // The skeleton stays hidden until greeting turns it on one second later via wait.
        graphix.enabled = false;
        
        
        Invoke(nameof(wait), 1f);
    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        NotificationCenter.getI.removeCallback("button_left_pressed",
            onButtonLeftPressed);
        NotificationCenter.getI.removeCallback("button_right_pressed",
            onButtonRightPressed);
        NotificationCenter.getI.removeCallback("destroy_rocket", onDestroyRocket);
    }

    private void wait()
    {
        greeting();
    }

    private void greeting()
    {
        if (stateBoss != StateBoss.welcome)
        {
            stateBoss = StateBoss.welcome;
        }

        PlaySound("Kvaker_Coming");

        graphix.enabled = true;
        setState("greeting", false);
        Invoke(nameof(hellosound), 2f);
        // When the non-looping greeting finishes, idle runs and unsubscribes itself, so it fires
        // once per subscription.
        graphix.state.Complete += idle;
    }

    private void hellosound()
    {
        PlaySound("boss_laughter");
    }

    /// <summary>
    /// Runs on animation completion: picks the sitting pose for the current Live and, if attacking
    /// is allowed and no fireballs are out, schedules the next attack.
    /// </summary>
    private void idle(AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= idle;
        stateBoss = StateBoss.idle;
        if (Live == 3)
        {
            setState("sitting_after_attack_1");
        }
        else if (Live == 2)
        {
            setState("sitting_after_attack_2");
        }
        else if (Live == 1)
        {
            setState("sitting_after_attack_3");
        }

        if (canAttack && !fireballsCreated)
        {
            prepareToAttack();
        }
    }

    private void prepareToAttack()
    {
        Invoke(nameof(AttackingBob), TimeToAttack);
    }

    private void AttackingBob()
    {
        // Clearing canAttack keeps the completion-triggered idle from scheduling another attack
        // before a rocket resolves.
        canAttack = false;
        CreateFireballs();
        if (Live == 3)
        {
            setState("attack_1", false);
        }
        else if (Live == 2)
        {
            setState("attack_2", false);
        }
        else if (Live == 1)
        {
            setState("attack_3", false);
        }

        PlaySound("Kvaker_Attacking");
        // The attack animation's completion returns to idle, which will not re-attack because
        // canAttack is now false.
        graphix.state.Complete += idle;
        canMoving = true;
        // Fireballs are announced 0.1 s after they are created.
        Invoke(nameof(LauchFireballs), 0.1f);
    }

    public void LauchFireballs()
    {
        NotificationCenter.getI.postNotification("start_fireballs", null);
    }
    public void LaunchRocket()
    {
        NotificationCenter.getI.postNotification("start_rocket", null);
    }
    private void CreateFireballs()
    {
        WaveGenerator.createFireball();
        fireballsCreated = true;
    }

    private void onButtonLeftPressed(Object sender_in)
    {
        if (!canMoving) return;

        // Stops at index 0; each step starts SmoothMove toward the new waypoint.
        if (currentPos > 0)
        {
            Debug.Log("MoveToLeft");
            currentPos--;
            moveTo();
        }
        else if (currentPos <= 0)
        {
            currentPos = 0;
            return;
        }
    }

    private void onButtonRightPressed(Object sender_in)
    {  
        if (!canMoving)
            return;
        
        // Allows currentPos up to MovingPoints, e.g. 5, so SmoothMove reads Waypoint[5] and the
        // list needs at least MovingPoints + 1 entries.
        if (currentPos < MovingPoints)
        {
            Debug.Log("MoveToRight");
            currentPos++;
            moveTo();
        }
        else if (currentPos >= MovingPoints)
        {
            currentPos = MovingPoints;
            return;
        }
    }

    private void onDestroyRocket(Object sender_in)
    {
        // A rocket flagged toBoss is only logged here; any other destroyed rocket re-enables
        // movement and schedules the next attack.
        if ((sender_in as LevelRocketForKvaker).toBoss)
        {
            Debug.Log("HIT TO BOSS");
            return;
        }

        canAttack = true;
        canMoving = true;
        fireballsCreated = false;
        prepareToAttack();
    }

    private void moveTo()
    {
        StartCoroutine(nameof(SmoothMove));
    }

    /// <summary>
    /// Each frame sets the body's x velocity to Speed toward Waypoint[currentPos], re-reading
    /// currentPos so a newer press retargets it. Within 0.05 units it zeroes velocity and snaps to
    /// the point. For example, at x 2 heading to x 0 with Speed 4, velocity is (-4, 0).
    /// </summary>
    IEnumerator SmoothMove()
    {
        while (true)
        {
            Vector2 platformSpeed = Vector2.right;
            nextPoint = new Vector3(WaveGenerator.Waypoint[currentPos],
                gameObject.transform.position.y, gameObject.transform.position.z);

            var distanceX = Mathf.Abs(gameObject.transform.position.x - nextPoint.x);
            platformSpeed.x = gameObject.transform.position.x > nextPoint.x ? -platformSpeed.x : platformSpeed.x;
            platformSpeed *= Speed;
            gameObject.transform.GetComponent<Rigidbody2D>().velocity = platformSpeed;

            // Yielding a value waits one frame before the arrival check.
            yield return Time.deltaTime;

            if (Vector3.Distance(gameObject.transform.position, nextPoint) <= 0.05f)
            {
                platformSpeed = Vector2.zero;
                gameObject.transform.GetComponent<Rigidbody2D>().velocity = platformSpeed;
                gameObject.transform.position = nextPoint;
                StopCoroutine(nameof(SmoothMove));
                break;
            }
        }

        Debug.Log("EndMove");
    }

    /// <summary>
    /// Lowers Live and plays the matching punch reaction; when it completes, idle picks the new
    /// sitting pose and, with the flags reset here, schedules the next attack. At 0 the death
    /// transition plays and DeathBoss follows instead.
    /// </summary>
    public void RocketHittingBoss()
    {
        PlaySound("Kvaker_Hitting");
        
        Live--;
        if (Live == 2)
        {
            setState("reaction_to_the_punch_1");
        }
        else if (Live == 1)
        {
            setState("reaction_to_the_punch_2");
        }
        else if (Live == 0)
        {
            setState("death_transition");
            graphix.state.Complete += DeathBoss;
            return;
        }

        canAttack = true;
        canMoving = true;
        fireballsCreated = false;
        graphix.state.Complete += idle;
    }

    void DeathBoss(AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= DeathBoss;
        setState("death_fixated");
        canAttack = false;
        canMoving = false;
        fireballsCreated = false;
        // Posts the end trigger with the boss as sender.
        NotificationCenter.getI.postNotification("trigger_139_bob_enter", this); 
    }

    /// <summary>
    /// Skips an animation that is already current unless isHard; the object is deactivated around
    /// the change, and flipX is saved before Reset and restored after it so facing survives.
    /// </summary>
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);
        var useFlipX = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = useFlipX;
        graphix.gameObject.SetActive(true);
    }
    
}
