/*
 * Connects EasyMobile in-app purchasing events to the game's save data and UI. One persistent
 * component subscribes to the initialization, purchase-completed and purchase-failed events in
 * Start. On each completed purchase it matches the product name, then sets flags on SavesManager,
 * restores lives through Free2PlayManager, posts NotificationCenter messages and sends an
 * analytics event. After initialization it checks which known products are owned and reapplies the
 * same unlocks. Static button methods reach the component through Instance, and the shop and
 * locked-message refreshes are delayed with Invoke.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using EasyMobile;

public class GameManagerStore : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance, set by Awake on the first component or lazily by the Instance
    /// getter.
    /// </summary>
    private static GameManagerStore _instance;

    private string log = string.Empty;
    private Dictionary<string, bool> itemsAffordability;

    /// <summary>
    /// Read by BuyPremium, BuyAllLevels and GetPriceByName. When it is false they return early, and
    /// GetPriceByName returns "error".
    /// </summary>
    private bool isInitial = false;



    private bool prem_in_game;
    private bool prem_in_store;

    private bool unlock_all_chapters_in_game;
    private bool unlock_all_chapters_in_store;

    /// <summary>
    /// When true, OnGUI draws an empty box on every GUI pass.
    /// </summary>
    public bool DebugLog;


    /// <summary>
    /// Set in OnInitialized from ownership of the super_premium product, so it only holds a real
    /// value after the store has initialized.
    /// </summary>
    [HideInInspector]
    public bool IsSuper;

    public static GameManagerStore Instance
    {
        get
        {
            // Reuses a component already placed in a scene before creating a new GameObject, so a
            // scene copy is not duplicated.
            if (_instance == null)
            {
                GameManagerStore sGO = FindObjectOfType<GameManagerStore>();
                if (sGO == null)
                {
                    GameObject soomObj = new GameObject("SoomlaStore");
                    soomObj.AddComponent<GameManagerStore>();
                    _instance = soomObj.GetComponent<GameManagerStore>();
                }
                else
                {
                    _instance = sGO.GetComponent<GameManagerStore>();
                }
            }
            return _instance;
        }
    }


    void Awake()
    {
        // Keeps the first instance. A later copy still marks itself persistent but is not
        // registered.
        if (_instance == null)
            _instance = this;


        // Persists across scene loads, so the event subscriptions and pending Invoke calls on this
        // object outlive level changes.
        DontDestroyOnLoad(gameObject);

        isInitial = InAppPurchasing.IsInitialized();
        isInitial = true;



    }



    void Start()
    {

		// Each subscription is removed in OnDestroy. Otherwise the library's static events would
		// keep calling a destroyed component.
		InAppPurchasing.PurchaseCompleted += PurchaseCompletedHandler;
        InAppPurchasing.PurchaseFailed += PurchaseFailedHandler;
        InAppPurchasing.InitializeSucceeded += OnInitialized;
    }

    void OnInitialized()
    {
        Debug.Log("IAP isInit " + InAppPurchasing.IsInitialized());

        IsSuper = InAppPurchasing.IsProductOwned("super_premium");

        Debug.Log("Owned super premium" + IsSuper);

		// Reapplies unlocks for products already owned, so earlier or restored purchases take
		// effect after each successful initialization.
		restorePurchase();
    }

	void OnDestroy()
    {
        InAppPurchasing.PurchaseCompleted -= PurchaseCompletedHandler;
        InAppPurchasing.PurchaseFailed -= PurchaseFailedHandler;
        InAppPurchasing.InitializeSucceeded -= OnInitialized;
    }

    /// <summary>
    /// Each product string must match the name compared in PurchaseCompletedHandler, because both
    /// paths grant the same unlocks for the same name.
    /// </summary>
    public void restorePurchase()
    {
		if (InAppPurchasing.IsProductOwned("Premium"))
        {
            Free2PlayManager.instance.RestoreLife();
            SavesManager.getI.premiumGame = true;
            NotificationCenter.getI.postNotification("premium_game_bought",this);
        }

        if (InAppPurchasing.IsProductOwned("Unlock All Chapters"))
        {
            SavesManager.getI.unlockAllChapters = true;
            SavesManager.getI.UnlockAllChaptersInSave();
            NotificationCenter.getI.postNotification("unlock_all_chapters_bought",this);
        }

		if (InAppPurchasing.IsProductOwned("unlock_all_outfits"))
        {
			unlock_all_chapters_in_store = true;
            SavesManager.getI.unlockAllOutfits = true;
            NotificationCenter.getI.postNotification("unlock_all_chapters_bought",this);
        }

        setupCostumeWithItemBalance();
    }

    private void setupGameWithItemBalance()
    {
        if (prem_in_store == true)
        {
            Free2PlayManager.instance.RestoreLife();
            SavesManager.getI.premiumGame = true;
            NotificationCenter.getI.postNotification("premium_game_bought",this);
        }

        if (unlock_all_chapters_in_store == true)
        {
            SavesManager.getI.unlockAllChapters = true;
            SavesManager.getI.UnlockAllChaptersInSave();
            NotificationCenter.getI.postNotification("unlock_all_chapters_bought",this);
        }
    }

    private void setupCostumeWithItemBalance()
    {
    }

    private void PurchaseFailedHandler(IAPProduct product)
    {
        Debug.Log("The purchase of product " + product.Name + " has failed.");
    }



    /// <summary>
    /// Dispatches on product.Name. Three fixed names get their own handling, and any other name is
    /// treated as a single costume if it matches a configured product.
    /// </summary>
    private void PurchaseCompletedHandler(IAPProduct product)
    {
        Debug.Log("success purchase " + product.Name);

        if (product.Name == "Premium")
        {
            log += " premium check! ";
            GoogleAnalytics.SendEventAnalytics("Buy_in_Market", "Premium", "premium_game_bought");

            SetPremium();

        }
        else if (product.Name == "Unlock All Chapters")
        {
            log += " unlock check! ";
            GoogleAnalytics.SendEventAnalytics("Buy_in_Market", "Unlock All Chapters", "unlock_all_chapters");
            SavesManager.getI.unlockAllChapters = true;
            SavesManager.getI.UnlockAllChaptersInSave();

            NotificationCenter.getI.postNotification("unlock_all_chapters_bought",this);

        }
        else if (product.Name == "unlock_all_outfits")
        {
            Debug.Log("==1==");
            // The all-outfits purchase also grants premium and all chapters, then restores lives,
            // as in BuyCostumeByName.
            SavesManager.getI.unlockAllOutfits = true;
            SavesManager.getI.activateAllCosume();

            SavesManager.getI.premiumGame = true;
            SavesManager.getI.unlockAllChapters = true;
            
            SavesManager.getI.UnlockAllChaptersInSave();
            Free2PlayManager.instance.RestoreLife();

            Debug.Log("==3==");
            // Calls by method name. The shop refreshes after 0.7 s and the locked message closes
            // 0.3 s later, at 1 s.
            Invoke("UnlockCostumesImages", 0.7f);
            Invoke("UnlockAllOutfitsImage", 1f);
            Debug.Log("==6==");

            GoogleAnalytics.SendEventAnalytics("Buy_in_Market", "unlock_all_outfits", "unlock_all_outfits");
            Debug.Log("==2==");

            try
            {
                // Notifications are posted only while the choose_rooms scene is loaded. In other
                // scenes only the save flags record the change.
                if (Application.loadedLevelName == "choose_rooms")
                {
                    NotificationCenter.getI.postNotification("premium_game_bought",this);
                    NotificationCenter.getI.postNotification("unlock_all_chapters_bought",this);
                }
            }
            catch (Exception e)
            {
                Debug.Log("[StoreItems.UNLOCK_ALL_OUTFITS_ID]" + e);
            }
            Debug.Log("==7==");
        }
        else
        {
          
            // Confirms the name against the configured products before calling buyCosume, and
            // break stops at the first match. A name with no match has only been logged at the top
            // of the method.
            var msgs = InAppPurchasing.GetAllIAPProducts();

            foreach (var msg in msgs)
            {
                if (product.Name == msg.Name)
                {
                    Debug.Log("Costume " + msg.Name);
                    GoogleAnalytics.SendEventAnalytics("Buy_in_Market", product.Name, "Outfit");
                    SavesManager.getI.buyCosume(product.Name);
                    UnlockCostumesImages();
                    break;
                }
            }
        }

    }


    void SetPremium()
    {
        Free2PlayManager.instance.RestoreLife();
        SavesManager.getI.premiumGame = true;
        NotificationCenter.getI.postNotification("premium_game_bought",this);
    }

    void UnlockCostumesImages()
    {
        Debug.Log("==4==");

        try
        {
            UI_Shop shop = FindObjectOfType<UI_Shop>();
            if (shop != null)
            {
                // The shop is looked up when the delayed call runs, not when it was scheduled, so
                // it finds whatever shop exists at that moment, or none.
                shop.updateAfterBuy(null);
            }
        }
        catch (Exception e)
        {

            Debug.Log("[UnlockAllOutfitsImage]" + e);
        }

    }


    void UnlockAllOutfitsImage()
    {
        try
        {
             Debug.Log("==5==");

            UI_LockedMessage lockedMessage = FindObjectOfType<UI_LockedMessage>();
            if (lockedMessage != null)
            {
                lockedMessage.HideMessage();
            }
        }
        catch (Exception e)
        {
            Debug.Log("[UnlockAllOutfitsImage]" + e);
        }
    }

        #region Button methods
    /// <summary>
    /// Static and uses no instance, so the notification is posted with a null sender.
    /// </summary>
    public static void ActivatePremium()
    {
        Free2PlayManager.instance.RestoreLife();
        SavesManager.getI.premiumGame = true;
        NotificationCenter.getI.postNotification("premium_game_bought", null);

    }

    // product buying and restoration
    public static void BuyPremium()
    {

        // Reading Instance creates the component if none exists before the flag is checked.
        if (Instance.isInitial == false) return;
        EasyMobile.InAppPurchasing.Purchase("Premium");
    }

    public static void BuyAllLevels()
    {
        if (Instance.isInitial == false) return;
        EasyMobile.InAppPurchasing.Purchase("Unlock All Chapters");
    }

    /// <summary>
    /// Grants the same bundle as the unlock_all_outfits purchase branch, but always posts both
    /// notifications. The delayed refreshes are scheduled on Instance because a static method has
    /// no object to call Invoke on.
    /// </summary>
    public static void BuyCostumeByName(string name)
    {

        SavesManager.getI.unlockAllOutfits = true;
        SavesManager.getI.activateAllCosume();

        SavesManager.getI.premiumGame = true;
        SavesManager.getI.unlockAllChapters = true;

        SavesManager.getI.UnlockAllChaptersInSave();
        Free2PlayManager.instance.RestoreLife();

        NotificationCenter.getI.postNotification("premium_game_bought",Instance);
        NotificationCenter.getI.postNotification("unlock_all_chapters_bought",Instance);
        Instance.Invoke("UnlockCostumesImages", 0.7f);
        Instance.Invoke("UnlockAllOutfitsImage", 1f);

        GoogleAnalytics.SendEventAnalytics("Buy_in_Market", "unlock_all_outfits", "unlock_all_outfits");

        Debug.Log("trololo");

    }



    /// <summary>
    /// Instance counterpart of BuyCostumeByName that grants the same bundle directly without going
    /// through the store.
    /// </summary>
    public void FakeBuyOutfits()
    {

        SavesManager.getI.unlockAllOutfits = true;
        SavesManager.getI.activateAllCosume();

        SavesManager.getI.premiumGame = true;
        SavesManager.getI.unlockAllChapters = true;

        SavesManager.getI.UnlockAllChaptersInSave();
        Free2PlayManager.instance.RestoreLife();

        NotificationCenter.getI.postNotification("premium_game_bought",this);
        NotificationCenter.getI.postNotification("unlock_all_chapters_bought",this);
        Invoke("UnlockCostumesImages", 0.7f);
        Invoke("UnlockAllOutfitsImage", 1f);



        GoogleAnalytics.SendEventAnalytics("Buy_in_Market", "unlock_all_outfits", "unlock_all_outfits");

        Debug.Log("trololo");

    }

    /// <summary>
    /// Only starts the store purchase. The outcome arrives later through PurchaseCompletedHandler
    /// or PurchaseFailedHandler.
    /// </summary>
    public static void BuyAllOutfitsByName()
    {
        EasyMobile.InAppPurchasing.Purchase("unlock_all_outfits");
    }

    /// <summary>
    /// Scans the configured products for one whose name equals name and returns its localized price
    /// string. It returns "error" when the store is not initialized, when no product matches, or
    /// when no metadata is returned. For example, a matching product whose price string is "0,99 €"
    /// yields "0,99 €".
    /// </summary>
    public static string GetPriceByName(string name, bool slice = true)
    {
        if (Instance.isInitial == false) return "error";
        string result = "error";

        foreach (IAPProduct product in EasyMobile.EM_Settings.InAppPurchasing.Products)
        {
            if (product.Name == name)
            {
                ProductMetadata m = InAppPurchasing.GetProductLocalizedData(product.Name);
                if (m != null)
                {
                    Debug.Log("Localized title: " + m.localizedTitle);
                    Debug.Log("Localized price string: " + m.localizedPriceString);
                    result = m.localizedPriceString;
                }
            }

        }

        return result;
    }

    void OnGUI()
    {
        if (DebugLog)
        {
            // Fixed rectangle at x 190, y 10, 220 pixels wide and 170 high.
            GUI.Box(new Rect(190, 10, 220, 170), string.Empty);
        }
    }
        #endregion
    }
