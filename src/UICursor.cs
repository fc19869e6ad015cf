/*
 * Draws a software mouse cursor on desktop platforms. Start registers the static instance, hides
 * the system cursor, and deactivates the object on any other platform. Each frame, Update moves
 * the object to the mouse's world position through the tk2dCamera. It then raycasts for
 * UI_TouchClickZone colliders, and the zone that is hit selects the cursor animation.
 */
using UnityEngine;
using Spine.Unity;

public class UICursor : MonoBehaviour 
{
	public static UICursor	cursorInstance;
		
	public SkeletonAnimation graphix;
	
	/// <summary>
	/// Holds the animation last applied, so changeState restarts the skeleton only when the state
	/// really changes.
	/// </summary>
	private string currentState = STATE_DEFAULT;
	
	public static UICursor getI() {
		return cursorInstance;		
	}
	
	void Start () 
	{ 
		cursorInstance = this;
		
		Cursor.visible = false;
		
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
			this.gameObject.SetActive(true);
		}
		else
		{
		
			this.gameObject.SetActive(false);
		}
	}
	
	void Update () 
	{
		if (!this.gameObject.activeInHierarchy)
			return;

		Cursor.visible = false;
		Vector3 wpos = tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
		// Keeps the object's own z, so only x and y follow the mouse.
		this.transform.position = new Vector3(wpos.x, wpos.y, this.transform.position.z);
		
		checkObjectsUnderCursor();
	}
	
	
	private void changeState(string stateName_in)
	{
		if(stateName_in == currentState)
			return;
		
		currentState = stateName_in;
		
		graphix.AnimationName = stateName_in;
		graphix.Reset();
	}

	/// <summary>
	/// Of all the hits that carry a UI_TouchClickZone, keeps the one whose transform has the lowest
	/// z. For example, zones at z 5 and z 2 give the z 2 zone's cursorState. When no zone is hit,
	/// the state is "arrow".
	/// </summary>
	private void checkObjectsUnderCursor()
	{
		Ray r = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
		
		RaycastHit[] objectHits = Physics.RaycastAll(r);
		
		bool anythingFound = false;
		
		if(objectHits.Length > 0)
		{
			Collider col = null;
			
			for (int i = 0; i < objectHits.Length ; i ++)
			{
				if(col == null)
				{
					if(objectHits[i].collider.GetComponent<UI_TouchClickZone>() != null)
					{
						col = objectHits[i].collider;
					}
				}
				else
				{
					// The z test comes before the component test, so a hit without a zone never
					// replaces a found zone.
					if (objectHits[i].collider.transform.position.z < col.transform.position.z) 
					{
						if(objectHits[i].collider.GetComponent<UI_TouchClickZone>() != null)
						{
							col = objectHits[i].collider;
						}
					}
				}
			}
			
			if(col != null)
			{
				changeState(col.GetComponent<UI_TouchClickZone>().cursorState);
			}
			else
			{
				changeState(STATE_DEFAULT);
			}
			
			// Both branches above have already set a state, so the later check only handles a ray
			// that hit nothing.
			anythingFound = true;
		}
		
		if(anythingFound == false)
		{
			changeState(STATE_DEFAULT);
		}
	}
	
	const string STATE_DEFAULT = "arrow";
}
