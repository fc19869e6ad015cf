/*
 * Has two options, as named: read from cache or network, or from network only.
 */
namespace EasyMobile
{   
	public enum GPGSSavedGameDataSource
	{
		ReadCacheOrNetwork, // Default option.
		ReadNetworkOnly
	}
}
