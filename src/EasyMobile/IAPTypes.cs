/*
 * Enumerates product kinds, and stores whose Android entries are aligned with IAPAndroidStore.
 */
namespace EasyMobile
{
    public enum IAPProductType
    {
        Consumable = 0,
        NonConsumable,
        Subscription
    }

    public enum IAPStore
    {
        /// <summary>
        /// The first five members take IAPAndroidStore's values 0 to 4, so casts keep those stores,
        /// and MacAppStore continues at 5.
        /// </summary>
        GooglePlay = IAPAndroidStore.GooglePlay,
        AmazonAppStore = IAPAndroidStore.AmazonAppStore,
        CloudMoolah = IAPAndroidStore.CloudMoolah,
        SamsungApps = IAPAndroidStore.SamsungApps,
        XiaomiMiPay = IAPAndroidStore.XiaomiMiPay,
        MacAppStore,
        AppleAppStore,
        WinRT,
        TizenStore,
        FacebookStore,
    }
}
