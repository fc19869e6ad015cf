/*
 * Plays one anthill through. A tap on its area sends the ant toward a flag placed there, and
 * arriving stops it and clears the flag. The ant's own notifications switch the area's collider
 * and play its custom dance, each checked after Engine.Step or Engine.Run.
 */
using UnityEngine;
using Xunit;

public class AntTests
{
	[Fact]
	public void A_tap_in_its_area_sends_the_ant_to_the_flag_and_its_events_switch_it_and_play_its_dance()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var place = LevelHost.Place(@"anthill
  ant(Clone) [pos=0,2,0]
    + LevelItem
        isEventsObject = true
        ownEvents = [ant_dance, ant_on, ant_off]
        ownEventsEnable = [true, true, true]
    + LevelAnt
        customAnimName = dance
    graphics
      + SkeletonAnimation
    circle
      + Rigidbody2D
  area [pos=3,2,0]
    + BoxCollider
    + tk2dUIItem
    + UI_TouchClickZone
    + LevelItem
    + LevelAntArea
    colliders
      c
        + BoxCollider2D
            isTrigger = true
        + ColliderExtension");
		var ant = place.transform.Find("ant(Clone)").GetComponent<LevelAnt>();
		var area = place.transform.Find("area");
		var graphics = ant.transform.Find("graphics").GetComponent<SkeletonAnimation>();

		Assert.True(area.GetComponent<tk2dUIItem>().Tap());
		Engine.Step();
		Assert.Equal("go", graphics.AnimationName);
		Assert.NotNull(GameObject.Find("ant_flag(Clone)"));
		// The flag is expected at x 3, where the area is, not at the ant's x of 0.
		Assert.Equal(3f, GameObject.Find("ant_flag(Clone)").transform.position.x, 2);
		Assert.Equal(100f, ant.circle.velocity.x);

		// Putting the ant on the flag's point stands for its arrival. One step stops it, and the
		// flag is gone only one step later.
		ant.transform.position = new Vector3(3f, 2f, 0f);
		Engine.Step();
		Assert.Equal("statics", graphics.AnimationName);
		Assert.Equal(0f, ant.circle.velocity.x);
		Engine.Step();
		Assert.Null(GameObject.Find("ant_flag(Clone)"));

		NotificationCenter.getI.postNotification("ant_off", null);
		Assert.False(area.GetComponent<BoxCollider>().enabled);
		// With the collider off, the stub's Press refuses the touch, so Tap returns false.
		Assert.False(area.GetComponent<tk2dUIItem>().Tap());
		NotificationCenter.getI.postNotification("ant_on", null);
		Assert.True(area.GetComponent<BoxCollider>().enabled);

		NotificationCenter.getI.postNotification("ant_dance", null);
		Assert.Equal("dance", graphics.AnimationName);
		Engine.Run(1.2f);
		Assert.Equal("statics", graphics.AnimationName);
	}
}
