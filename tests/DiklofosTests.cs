/*
 * Drags the spray lever in a corner that also holds a spider and checks the cycle. Pulling the
 * handle down makes the spider toxic and sneezing. The released handle springs back and the cloud
 * stays. Bob can touch the spider without being locked, and once the cloud clears the spider
 * returns to its static animation.
 */
using UnityEngine;
using Xunit;

public class DiklofosTests
{
	[Fact]
	public void Pumping_the_spray_makes_a_toxic_cloud_that_keeps_the_spider_off_Bob_until_it_clears()
	{
		if (Fresh.Rerun(this)) return;
		LevelHost.Start(1, 3);
		var corner = LevelHost.Place(@"corner
  spider(Clone) [pos=4,0,0]
    + LevelItem
    + LevelSpider
    graphics
      + SkeletonAnimation
    front_graphics
      + SkeletonAnimation
    colliders
      trigger
        + BoxCollider2D
            isTrigger = true
        + ColliderExtension
  spray [pos=2,0,0]
    + LevelItem
    + LevelDiklofos
    graphics
      + SkeletonAnimation
    moving_item [pos=0,1.2,0]
      + BoxCollider
      + tk2dUIItem");
		var spray = corner.transform.Find("spray");
		var spider = corner.transform.Find("spider(Clone)").GetComponent<LevelSpider>();
		var handle = spray.Find("moving_item").GetComponent<tk2dUIItem>();
		Assert.Equal("lever_static", spray.Find("graphics").GetComponent<SkeletonAnimation>()._animationName);

		handle.Press();
		Engine.Step();
		// Moving the pointer 60 units down between two steps drags the pressed handle. It starts
		// at local y 1.2, and the next check expects 0.75, compared to two decimals.
		Input.mousePosition += new Vector3(0, -60);
		Engine.Step();
		Assert.Equal(0.75f, handle.transform.localPosition.y, 2);
		Assert.True(spider.isToxic);
		Assert.Equal("sneezes_start", spider.graphix._animationName);
		handle.Release();
		Engine.Run(1.2f);
		Assert.Equal("toxic_cloud_fixated", spray.Find("graphics").GetComponent<SkeletonAnimation>()._animationName);
		Assert.Equal(1.2f, handle.transform.localPosition.y, 2);

		LevelHost.BobLeavesEntrance();
		LevelHost.BobTouches(spider.gameObject);
		// While the cloud stands, touching the spider leaves isLocked false. Four more seconds are
		// then enough for isToxic to clear.
		Assert.False(spider.isLocked);
		Engine.Run(4f);
		Assert.False(spider.isToxic);
		Assert.Equal("statics", spider.graphix._animationName);
	}
}
