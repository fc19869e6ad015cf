/*
 * Builds a 2D physics collider at Awake from the tk2d sprite on the same object and gives it a
 * per-object copy of a physics material loaded from Resources. The mesh renderer's visibility then
 * tracks the level's debug flag, at Start and again every frame.
 */
using UnityEngine;

public class CustomCollider : MonoBehaviour
{
	[HideInInspector,SerializeField] public bool isTrigger = false;
	public bool isDynamicMovable = false;

	void Awake ()
	{
		configurate ();
	}

	void Start ()
	{
		GetComponent<MeshRenderer> ().enabled = LevelParams.getInstance ().toShowDebug;
	}
	
	private void configurate ()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite> ();
		// A sprite named "square" gets a box sized to the sprite scale; any other sprite gets a
		// circle.
		if (sprite.CurrentSprite.name == "square") {
			gameObject.AddComponent<BoxCollider2D> ();
			gameObject.GetComponent<BoxCollider2D> ().size = new Vector3 (sprite.scale.x, sprite.scale.y);
			gameObject.GetComponent<BoxCollider2D> ().isTrigger = isTrigger;
		} else {
			gameObject.AddComponent<CircleCollider2D> ();
			// The radius is half the x scale, so a width of 2 gives a radius of 1; the y scale is
			// ignored.
			gameObject.GetComponent<CircleCollider2D> ().radius = sprite.scale.x / 2;
			gameObject.GetComponent<CircleCollider2D> ().isTrigger = isTrigger;
		}
		
		Object res = isDynamicMovable ? Resources.Load ("physics/movable_dynamic") : Resources.Load ("physics/all");
		PhysicsMaterial2D physicsMat = Instantiate (res) as PhysicsMaterial2D;
		gameObject.GetComponent<Collider2D> ().sharedMaterial = physicsMat;
	}
	
	void Update ()
	{
		GetComponent<MeshRenderer> ().enabled = LevelParams.getInstance ().toShowDebug;
	}
}
