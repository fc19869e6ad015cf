/*
 * Lists three notification permission states, and NotDetermined is 0, the enum default.
 */
using UnityEngine;

public enum OSNotificationPermission
{
	NotDetermined = 0,
	Denied = 1,
	Authorized = 2
}
