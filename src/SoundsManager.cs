/*
 * Plays sound effects by turning an action name into a temporary MasterAudio custom event that
 * EventSounds receives. getI finds or creates the persistent MasterAudio object, then finds or
 * creates the EventSounds object and stores it on the manager, so each call refreshes that
 * reference after a scene load.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundsManager : MonoBehaviour
{
		//object EventSounds
		public EventSounds eventSounds;

		//Get instance from this class
		public static SoundsManager getI ()
		{
			SoundsManager sm;
			if (GameObject.Find ("MasterAudio")) {
				sm = (GameObject.Find ("MasterAudio") as GameObject).GetComponent<SoundsManager> ();
			} else {
				Object obj = Resources.Load ("Audio/MasterAudio");
				GameObject go = Instantiate (obj) as GameObject;
                
				// Kept across scene loads, unlike the EventSounds object created below.
				DontDestroyOnLoad (go);
				go.name = "MasterAudio";
				sm = go.GetComponent<SoundsManager> ();	
			}

		//If level dont have a object EventSounds we would create it.
			if (GameObject.Find ("EventSounds") == null) {
				Object objEvents = Resources.Load ("Audio/EventSounds");
				GameObject goEvents = Instantiate (objEvents) as GameObject;
                                
				goEvents.name = "EventSounds";
				sm.eventSounds = goEvents.GetComponent<EventSounds> ();	
			} else {
					//if event sound exits
				sm.eventSounds = (GameObject.Find ("EventSounds") as GameObject).GetComponent<EventSounds> ();		
			}

			return sm;
		}

		//Call action in Eventssounds object for playing sound
		public void callAction (string actionName)
		{
				if (!SavesManager.getI.getSounds ())
						return;
				
				// The event exists only for this call: it is created, received, then deleted.
				MasterAudio.CreateCustomEvent (actionName, MasterAudio.CustomEventReceiveMode.Always, 0, MasterAudio.EventReceiveFilter.All, 0, string.Empty, false, true);
				eventSounds.ReceiveEvent (actionName, Vector3.zero);
				MasterAudio.DeleteCustomEvent (actionName);
		}


		public void stopSoundsInGroup(string groupName){
				// In the editor, sounds are stopped only when the level's enableSoundsInLevel is
				// on.
				if(Application.isEditor && !LevelParams.getInstance().enableSoundsInLevel)
						return;

				MasterAudio.StopAllOfSound(groupName);
		}


}
