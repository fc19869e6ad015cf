/*
 * Turns a level area into a tap zone that sends the sibling ant to the tapped point. configurate
 * finds the sibling "ant(Clone)" and sizes this object's 3D BoxCollider from the area's first 2D
 * collider, then disables that 2D collider. Through onActiveChanged it keeps the box enabled only
 * while ant.isActive is true. On a tk2d touch down, checkForColliders tests the tapped x at the
 * ant's height, and the tap reaches LevelAnt.go only if no solid collider other than ground is
 * there.
 */
using UnityEngine;
using UnityEngine.UI;
using tk2dRuntime.TileMap;
using tk2dUI;


public class LevelAntArea : LevelObject
{
    [HideInInspector]
    public LevelAnt ant;

    [HideInInspector]
    public UI_TouchClickZone touchItemUtil;

    private ColliderExtension colliderExtension;

    private BoxCollider touchCollider;

    private tk2dUIItem touchSensor;

    public override void configurate()
    {
        base.configurate();

        // The ant must be a sibling named "ant(Clone)"; if Find returns null, GetComponent throws.
        ant = transform.parent.Find("ant(Clone)").GetComponent<LevelAnt>();

        touchItemUtil = GetComponent<UI_TouchClickZone>();
        colliderExtension = transform.Find("colliders").GetChild(0).GetComponent<ColliderExtension>();


        touchCollider = GetComponent<BoxCollider>();

        BoxCollider2D collider2d = colliderExtension.GetComponent<BoxCollider2D>();

        touchCollider.size = new Vector3(collider2d.size.x, collider2d.size.y, touchCollider.size.y);
        // The 2D collider's local position becomes the box centre, while the box keeps its own z
        // centre.
        touchCollider.center = new Vector3(colliderExtension.transform.localPosition.x, colliderExtension.transform.localPosition.y, touchCollider.center.z);

        collider2d.enabled = false;


        // Called once at setup so the starting isActive state applies before any event arrives.
        checkAntIsActive(null);
        ant.onActiveChanged += checkAntIsActive;

        touchSensor = GetComponent<tk2dUIItem>();
        touchSensor.OnDown += onMouseDown;
    }

    private void checkAntIsActive(LevelAnt ant_in)
    {
        // Reads the ant field, not the argument, which is why null can be passed at setup.
        GetComponent<BoxCollider>().enabled = ant.isActive;
    }

   

    private void onMouseDown()
    {

        if (checkForColliders())
        {
            ant.go(Input.mousePosition);
        }
    }

    private bool checkForColliders()
    {
        bool result = true;

        Camera cam = tk2dCamera.Instance.gameObject.GetComponent<Camera>();
        Vector2 mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        // The point keeps the tapped x but takes the ant's y, so it tests the spot the ant would
        // walk to.
        mousePos = new Vector2(mousePos.x, ant.transform.position.y);
        // With a zero direction the cast acts as a point test, returning the colliders that
        // contain mousePos.
        RaycastHit2D[] hits = Physics2D.RaycastAll(mousePos, Vector2.zero);

        if (hits.Length > 0)
        {
            for (int c = 0; c < hits.Length; c++)
            {
                RaycastHit2D hit = hits[c];

                if (hit.collider != null)
                {
                    if (!hit.collider.isTrigger)
                    {
                        // Solid colliders whose grandparent's name contains "ground" are allowed;
                        // any other solid collider vetoes the move, and triggers are ignored.
                        if (!(hit.collider.gameObject.transform.parent.parent).name.Contains("ground"))
                        {
                            result = false;
                        }
                    }
                }
            }
        }

        return result;
    }
   
}
