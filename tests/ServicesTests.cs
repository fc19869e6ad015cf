using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void Google_analytics_anonymizes_and_drops_the_ad_id_exactly_when_the_player_restricted_analytics()
	{
		if (Fresh.Rerun(this)) return;
		foreach (bool restricted in new[] { true, false })
		{
			SavesManager.getI.restrict_analytic = restricted;
			var ga = new GameObject("GAv4");
			var v4 = ga.AddComponent<GoogleAnalyticsV4>();
			ga.AddComponent<GoogleAnalytics>();
			Engine.Step();

			Assert.Equal(restricted, v4.anonymizeIP);
			Assert.Equal(!restricted, v4.enableAdId);
			Object.DestroyImmediate(ga);
		}
	}
}
