/*
 * Runs a floor button that physical bodies press by resting on its trigger. The collider's enter
 * and exit handlers keep a list of distinct non-kinematic colliders on it. The first entry presses
 * the button, and on a return button an empty list unpresses it. buttonPressed and buttonUnpressed
 * are guarded by isPressed; each posts notifications by index into levelItem.sendEvents, plays an
 * animation and a sound, and raises its C# event.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
public class LevelPhysicsButton : LevelObject {

	public const int EVENT_BUTTON_PRESS = 0;
	public const int EVENT_BUTTON_UNPRESS = 1;

	/// <summary>
	/// These use the same index values as the constants above; EVENT_BUTTON_IS_CHANGED is the one
	/// posted on both press and unpress.
	/// </summary>
	public const int EVENT_BUTTON_IS_PRESSED = 0;
	public const int EVENT_BUTTON_IS_UNPRESSED = 1;
	public const int EVENT_BUTTON_IS_CHANGED = 2;

	public event System.Action<LevelPhysicsButton> onPressed_evnt = null;
	public event System.Action<LevelPhysicsButton> onUnpressed_evnt = null;

	public bool isReturnButton = false;

	private bool isPressed = false;

	private System.Collections.ArrayList currentColliders;
	private Collider2D buttonCollider;
	private tk2dSpriteAnimator spriteAnimator;
    private ColliderExtension colliderExtension;

	public override void configurate () {
		base.configurate();

		currentColliders = new System.Collections.ArrayList();
		buttonCollider = transform.Find("colliders").GetChild(0).GetComponent<Collider2D>();
        colliderExtension = buttonCollider.gameObject.GetComponent<ColliderExtension>();
		colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
		colliderExtension.onColliderExit_evnt += onTriggerExit2D;

		spriteAnimator = transform.Find("graphics").GetComponent<tk2dSpriteAnimator>();

	}

		

	private void onTriggerEnter2D(Collider2D collider_in){
		// Colliders under a physics_states parent never press the button, and neither do those
		// whose parent or grandparent carries a kinematic Rigidbody2D.
		if(collider_in.transform.parent.name == "physics_states") {return;}
		if(collider_in.transform.parent.GetComponent<Rigidbody2D>() != null && collider_in.transform.parent.GetComponent<Rigidbody2D>().isKinematic){return;}
		if(collider_in.transform.parent.parent.GetComponent<Rigidbody2D>() != null && collider_in.transform.parent.parent.GetComponent<Rigidbody2D>().isKinematic){return;}	
		// A collider already in the list is ignored, so repeated enter calls neither add a
		// duplicate nor press again.
		if (!currentColliders.Contains(collider_in))
        {
            currentColliders.Add(collider_in);
        }else{
			return;
		}
        // Only the change from an empty list to one collider presses; a second body landing while
        // another already rests does nothing.
        if (currentColliders.Count == 1)
        {
            buttonPressed();
        }

	}


	private void onTriggerExit2D(Collider2D collider)
    {
		if(collider.transform.parent.name == "physics_states") {return;}
        if (currentColliders.Contains(collider))
        {
            currentColliders.Remove(collider);
        }
        // Non-return buttons stay pressed after everything leaves, and physics_states colliders
        // are filtered here just as on enter.
        if (isReturnButton && currentColliders.Count <= 0)
        {
            buttonUnpressed();
        }
    }
    public void buttonPressed(bool toUnpress = false)
    {
		// The guard keeps notifications, animation and sound from repeating while the button is
		// already pressed.
		if(isPressed){return;}
		isPressed = true;
        if (levelItem.sendEventsEnable[EVENT_BUTTON_PRESS])
        {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_PRESS], this);
        }
        if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_CHANGED])
        {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_CHANGED], this);
        }
		spriteAnimator.Play ("press");

		if(onPressed_evnt != null) {
			onPressed_evnt(this);
		}

		PlaySound ("ButtonGround_On");
		// With toUnpress on a return button, the press lasts half a second and then releases
		// regardless of contacts.
		if(toUnpress && isReturnButton){
			Invoke("buttonUnpressed", 0.5f);
		}
    }
    public void buttonUnpressed()
    {
		if(!isPressed) {return;}
		isPressed = false;
		if (levelItem.sendEventsEnable[EVENT_BUTTON_UNPRESS])
        {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_UNPRESS], this);
        }
        if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_CHANGED])
        {
			NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_CHANGED], this);
        }

		spriteAnimator.Play ("unpress");

		if(onUnpressed_evnt != null) {
			onUnpressed_evnt(this);
		}

		PlaySound ("ButtonGround_Off");
	}

	private void pressButton(Object sender_in)
    {
		buttonPressed();
    }
    private void unpressButton(Object sender_in)
    {
        buttonUnpressed();
    }

	public bool pressed()
	{
		return isPressed;
	}
}
