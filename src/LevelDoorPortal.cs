/*
 * Links this portal to the LevelEnterExit door on the same object: Bob entering the door gets
 * hidden, and showing Bob makes the door send him out.
 */
using UnityEngine;

public class LevelDoorPortal : LevelPortal {
    private LevelEnterExit door;
    public override void configurate() {
        base.configurate();
    }

    protected override void specialSetup() {
        door = GetComponent<LevelEnterExit>();
        door.onDoorIn_evnt += onDoorIn;
    }

    private void onDoorIn(BobController bob_in) {
        bob = bob_in;
        hideBob();
    }

    protected override void showBob(BobController bob_in = null, LevelBobShadow shadowBob = null) {
        bob = bob_in;
        // door is assigned only in specialSetup, so that must run before showBob.
        door.bobMustGoesOutFromPortal(bob);
    }
}
