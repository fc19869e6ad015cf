// Stand-in for the EasyMobile SDK parts that src lacks (purchases, game services, local
// notifications, store review, runtime). The runtime's start starts purchasing, which reports itself
// ready two seconds (game time) later, as a store answers once it has fetched its catalogue.
// Purchases: nothing is owned and a purchase fails; only a test's own call (CompletePurchase) may
// complete one. Game services: not signed in; Init raises UserLoginFailed unless a test's call
// (AllowSignIn) lets it succeed. Notifications keep what is scheduled with its time and content, and
// print each one scheduled or cancelled; store review prints each request.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace EasyMobile
{
	public static class RuntimeManager
	{
		static bool initialized;
		public static void Init() { initialized = true; InAppPurchasing.InitializePurchasing(Time.time + 2f); }
		public static bool IsInitialized() { return initialized; }
	}

	public class IAPProduct
	{
		public IAPProduct(string name, string price) { Name = name; Price = price; }
		public string Name { get; private set; }
		public string Price { get; private set; }
	}

	public class IAPSettings
	{
		IAPProduct[] products;
		/// <summary>The store catalogue, as the project's settings list it: resources/iap_catalogue.txt,
		/// one "NAME=PRICE" a line.</summary>
		public IAPProduct[] Products
		{
			get
			{
				if (products != null) return products;
				string file = System.IO.Path.Combine(Engine.ResourcesPath, "iap_catalogue.txt");
				products = !System.IO.File.Exists(file) ? new IAPProduct[0] : System.IO.File.ReadAllLines(file)
					.Where(l => l.Contains("=") && !l.StartsWith("#"))
					.Select(l => new IAPProduct(l.Substring(0, l.IndexOf('=')).Trim(), l.Substring(l.IndexOf('=') + 1).Trim()))
					.ToArray();
				return products;
			}
		}
	}

	public static class EM_Settings
	{
		public static IAPSettings InAppPurchasing { get; } = new IAPSettings();
	}

	public static class InAppPurchasing
	{
		static bool initialized;
		static readonly HashSet<string> owned = new HashSet<string>();
		public static event Action InitializeSucceeded;
		public static event Action<IAPProduct> PurchaseCompleted;
		public static event Action<IAPProduct> PurchaseFailed;
		/// <summary>Every product name asked for by Purchase, in order.</summary>
		public static readonly List<string> purchaseRequests = new List<string>();

		internal static void InitializePurchasing(float readyAt)
		{
			if (Time.time < readyAt) { Engine.NextFrame(() => InitializePurchasing(readyAt)); return; }
			initialized = true;
			InitializeSucceeded?.Invoke();
		}
		public static bool IsInitialized() { return initialized; }
		public static IAPProduct[] GetAllIAPProducts() { return EM_Settings.InAppPurchasing.Products; }
		public static IAPProduct GetIAPProductByName(string name) { return GetAllIAPProducts().FirstOrDefault(p => p.Name == name); }
		public static ProductMetadata GetProductLocalizedData(string productName)
		{
			var p = GetIAPProductByName(productName);
			return p == null ? null : new ProductMetadata(p.Price, p.Name);
		}
		public static bool IsProductOwned(string productName) { return owned.Contains(productName); }
		/// <summary>The store answers unpaid: the purchase fails.</summary>
		public static void Purchase(string productName)
		{
			purchaseRequests.Add(productName);
			var p = GetIAPProductByName(productName) ?? new IAPProduct(productName, "");
			PurchaseFailed?.Invoke(p);
		}
		/// <summary>For a test's own call only: the store reports the product paid.</summary>
		public static void CompletePurchase(string productName)
		{
			owned.Add(productName);
			PurchaseCompleted?.Invoke(GetIAPProductByName(productName) ?? new IAPProduct(productName, ""));
		}
	}

	public static class GameServices
	{
		static bool initialized, signInAllowed;
		public static event Action UserLoginSucceeded;
		public static event Action UserLoginFailed;
		public static int achievementsUIShown { get; private set; }
		/// <summary>For a test's own call only: the next Init signs in.</summary>
		public static void AllowSignIn(bool allow) { signInAllowed = allow; }
		public static bool IsInitialized() { return initialized; }
		public static void Init()
		{
			initialized = signInAllowed;
			Social.SetAuthenticated(signInAllowed);
			if (signInAllowed) UserLoginSucceeded?.Invoke(); else UserLoginFailed?.Invoke();
		}
		public static void ShowAchievementsUI() { if (initialized) achievementsUIShown++; }
	}

	public class NotificationContent
	{
		public string title;
		public string body;
	}

	public static class Notifications
	{
		static bool initialized;
		static int nextId = 1;
		/// <summary>The pending local notifications: id, time and content.</summary>
		public static readonly Dictionary<string, KeyValuePair<DateTime, NotificationContent>> pending = new Dictionary<string, KeyValuePair<DateTime, NotificationContent>>();
		public static bool? dataPrivacyConsent { get; private set; }
		public static void Init() { initialized = true; }
		public static bool IsInitialized() { return initialized; }
		public static void GrantDataPrivacyConsent() { dataPrivacyConsent = true; }
		public static void RevokeDataPrivacyConsent() { dataPrivacyConsent = false; }
		public static string ScheduleLocalNotification(DateTime triggerDate, NotificationContent content)
		{
			string id = (nextId++).ToString();
			pending[id] = new KeyValuePair<DateTime, NotificationContent>(triggerDate, content);
			Debug.Log("[notification] " + id + " at " + triggerDate.ToString("yyyy-MM-dd HH:mm") + ": " + content.title + " / " + content.body);
			return id;
		}
		public static void CancelPendingLocalNotification(string id)
		{
			if (id != null && pending.Remove(id)) Debug.Log("[notification] " + id + " cancelled");
		}
		public static void CancelAllPendingLocalNotifications() { pending.Clear(); Debug.Log("[notification] all cancelled"); }
	}

	public static class StoreReview
	{
		public static int requests { get; private set; }
		public static bool CanRequestRating() { return true; }
		public static void RequestRating() { requests++; Debug.Log("[review] rating requested"); }
	}
}
