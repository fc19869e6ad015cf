using UnityEngine;

namespace EasyMobile
{
	// Define the Android in-app purchase stores
	public enum IAPAndroidStore
	{
		/// <summary>
		/// IAPStore copies these member values, so reordering here shifts both enums.
		/// </summary>
		GooglePlay,
		AmazonAppStore,
		CloudMoolah,
		SamsungApps,
		XiaomiMiPay,
        NotSpecified
	}
}
