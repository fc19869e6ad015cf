using UnityEngine;

/// <summary>
/// addForce with the 3D ForceMode on a 2D body: Impulse changes the velocity by force / mass at
/// once, Force over the physics step.
/// </summary>
public static class Rigidbody2DExtension {
	public static void addForce(this Rigidbody2D body, Vector2 force, ForceMode mode) {
		body.AddForce(force, mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? ForceMode2D.Impulse : ForceMode2D.Force);
	}

	public static void addForce(this Rigidbody2D body, float x, float y, ForceMode mode) {
		addForce(body, new Vector2(x, y), mode);
	}
}
