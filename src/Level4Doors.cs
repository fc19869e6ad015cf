/*
 * Drives three tiled doors from four button notifications: each button handler puts the doors into
 * a fixed open/closed pattern and records which pattern is current in phase_state. configurate
 * must run before any button event, since the handlers use the door fields it fills.
 */
using System;
using UnityEngine;

public class Level4Doors : LevelObject
{
    public const int EVENT_ACTION = 0;
    public const int EVENT_ACTION_IS_COMPLETE = 0;

    private LevelTiledDoorSwitch door1;
    private LevelTiledDoorSwitch door2;
    private LevelTiledDoorSwitch door3;

    /// <summary>
    /// Starts at phase0, which no button sets, so the first press of any button always applies its
    /// pattern.
    /// </summary>
    private Phase phase_state;

    enum Phase {
        phase0, phase1, phase2, phase3, phase4
    }


    public override void configurate () {
		base.configurate ();

        // Throws a NullReferenceException if no active object named Door1 exists, because
        // GameObject.Find then returns null.
        door1 = GameObject.Find("Door1").GetComponent<LevelTiledDoorSwitch>();
        door2 = GameObject.Find("Door2").GetComponent<LevelTiledDoorSwitch>();
        door3 = GameObject.Find("Door3").GetComponent<LevelTiledDoorSwitch>();

    }

    #region Notification Center

    /// <summary>
    /// Each addCallback here needs a matching removeCallback below with the same name and handler.
    /// </summary>
    public override void addEventsToNotificationCenter() {
        base.addEventsToNotificationCenter ();
        NotificationCenter.getI.addCallback ("Button1", actionButton1);
        NotificationCenter.getI.addCallback ("Button2", actionButton2);
        NotificationCenter.getI.addCallback ("Button3", actionButton3);
        NotificationCenter.getI.addCallback ("Button4", actionButton4);
    }

    protected override void removeEventsFromNotificationCenter() {
        base.removeEventsFromNotificationCenter ();
        NotificationCenter.getI.removeCallback ("Button1", actionButton1);
        NotificationCenter.getI.removeCallback ("Button2", actionButton2);
        NotificationCenter.getI.removeCallback ("Button3", actionButton3);
        NotificationCenter.getI.removeCallback ("Button4", actionButton4);
    }

    #endregion

    #region Events

    private void actionButton1 (UnityEngine.Object sender_in) {
        // Pressing the same button twice in a row does nothing; its pattern is applied again only
        // after another button changes the phase.
        if (phase_state == Phase.phase1)
            return;

		phase_state = Phase.phase1;

        // switchDoor is called only when isOpened differs from the wanted state; button 1 wants
        // doors 1 and 3 open and door 2 closed.
        if (!door1.isOpened)
			door1.switchDoor (this);

        if (door2.isOpened)
            door2.switchDoor(this);

		if (!door3.isOpened)
			door3.switchDoor (this);
    }

	private void actionButton2 (UnityEngine.Object sender_in) {
		if (phase_state == Phase.phase2)
			return;

		phase_state = Phase.phase2;

		// Pattern for button 2: door 2 open, doors 1 and 3 closed.
		if (door1.isOpened)
			door1.switchDoor (this);

		if (!door2.isOpened)
			door2.switchDoor (this);

		if (door3.isOpened)
			door3.switchDoor (this);
	}

	private void actionButton3 (UnityEngine.Object sender_in) {
		if (phase_state == Phase.phase3)
			return;

		phase_state = Phase.phase3;

		// Pattern for button 3: only door 3 open.
		if (door1.isOpened)
			door1.switchDoor (this);

		if (door2.isOpened)
			door2.switchDoor (this);

		if (!door3.isOpened)
			door3.switchDoor (this);
	}

	private void actionButton4 (UnityEngine.Object sender_in) {
		if (phase_state == Phase.phase4)
			return;

		phase_state = Phase.phase4;

		// Pattern for button 4: only door 1 open.
		if (!door1.isOpened)
			door1.switchDoor(this);

		if (door2.isOpened)
			door2.switchDoor(this);

		if (door3.isOpened)
			door3.switchDoor(this);
	}

    #endregion
}
