using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// Ad networks supported by Easy Mobile module.
    /// </summary>
    public enum AdNetwork
    {
        /// <summary>
        /// Positional values run from None 0 to UnityAds 9. BannerAdNetwork hardcodes some of them,
        /// so reordering breaks the match.
        /// </summary>
        None,
        AdColony,
        AdMob,
        AudienceNetwork,
        Chartboost,
        Heyzap,
        IronSource,
        MoPub,
        TapJoy,
        UnityAds
    }

    /// <summary>
    /// Banner ad networks supported by Easy Mobile module.
    /// Values match those of AdNetwork.
    /// </summary>
    public enum BannerAdNetwork
    {
        /// <summary>
        /// Numbers absent here, 1, 4, 8 and 9, are AdNetwork members with no banner entry, and
        /// casting them yields unnamed values.
        /// </summary>
        None         = 0,
        AdMob        = 2,
        AudienceNetwork = 3,
        Heyzap       = 5,
        IronSource   = 6,
        MoPub        = 7
    }

    // Defines the mode used to auto load ads.
    public enum AutoAdLoadingMode
    {
        // No ads are automatically loaded. 
        // You need to handle the ad loading process manually.
        None,

        // Load only defined default ads, i.e. ads for the Default placement.
        LoadDefaultAds,

        // Load default ads for the Default placement you've just defined 
        // (and ads for all other user defined placements).
        LoadAllDefinedPlacements
    }
}
