using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// Defines the ad orientation for video ads.
    /// </summary>
    public enum AdOrientation
    {
        /// <summary>
        /// Portrait is the zero value, so an unset orientation reads as portrait.
        /// </summary>
        AdOrientationPortrait,
        AdOrientationLandscape,
        AdOrientationAll
    }

    /// <summary>
    /// Used to set whether you want your app to be treated as child-directed for purposes of the Children’s Online Privacy Protection Act (COPPA).
    /// </summary>
    public enum AdChildDirectedTreatment
    {
        /// <summary>
        /// Unspecified is first, so unset fields default to it rather than Yes or No.
        /// </summary>
        Unspecified,
        Yes,
        No
    }

    /// <summary>
    /// Defines ad types supported by this plugin.
    /// </summary>
    public enum AdType
    {
        Banner,
        Interstitial,
        Rewarded
    }
}
