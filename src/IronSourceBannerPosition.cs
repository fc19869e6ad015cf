/// <summary>
/// Values start at 1, so the enum default of 0 matches no member.
/// </summary>
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2
}
