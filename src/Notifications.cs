/*
 * String constants used as notification names, so that senders and listeners share identical keys.
 */
using UnityEngine;

public class Notifications {
	public const string BOB_IS_ENTERED = "bobIsEntered";
	public const string BOB_IS_EXITED = "bobIsExited";
	public const string BOB_MUST_ENTER = "bobMustEnter";

	
	public const string MAGIC_FLY_AREA_ON = "magicFlyAreaOn";
	public const string MAGIC_FLY_AREA_OFF = "magicFlyAreaOff";
	public const string MAGIC_FLY_CLICKED = "magicFlyClicked";
}
