/*
 * Places a ball at a start point and pushes it left and slightly up when a named notification
 * arrives, playing a sound and counting toward an achievement. An accepted push sets a block, and
 * later pushes are ignored until a "hockeyMessage" notification clears it. Touching the trigger
 * object sends the ball back to the start.
 */
using UnityEngine;

public class LevelHockeyBall : MonoBehaviour
{
    public string event_name;
    public float force;
    public GameObject trigger;
    public Transform StartPos;
    /// <summary>
    /// Set by each accepted push and cleared only by ToActive, so one push is honored per
    /// "hockeyMessage".
    /// </summary>
    private bool isBlock;

    private void Awake()
    {
        transform.position = StartPos.position;
        NotificationCenter.getI.addCallback(event_name, HockeyBallPush);
        NotificationCenter.getI.addCallback("hockeyMessage", ToActive);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject == trigger)
        {
            BackToStart();
        }
    }

    private void OnDestroy()
    {
        NotificationCenter.getI.removeCallback(event_name, HockeyBallPush);
        NotificationCenter.getI.removeCallback("hockeyMessage", ToActive);
    }

    private void BackToStart()
    {
        LevelObject.SetKinematic(GetComponent<Rigidbody2D>());
        transform.position = StartPos.position;
        // The body is switched back to non-kinematic after the move so physics resumes from the
        // start point.
        GetComponent<Rigidbody2D>().isKinematic = false;
    }
    private void ToActive(Object arg)
    {
        isBlock = false;
    }
    void HockeyBallPush(Object arg)
    {
        if (isBlock)
        {
            return;
        }
        isBlock = true;
        LevelPhysicsObject levelPhysicsObject = GetComponent<LevelPhysicsObject>();
        levelPhysicsObject.PlaySound("Hockeystick");
        AchievementsManager.instance.CounterToAchievements("Hockey_Star");
        Vector2 direction = new Vector2(1, -0.17f);
        // Negating (1, -0.17) gives (-1, 0.17); with force 500 the ball receives (-500, 85),
        // pushing it left and slightly up.
        GetComponent<Rigidbody2D>().AddForce(direction * -1 * force);
    }
}
