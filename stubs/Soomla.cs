// Stand-in for the Soomla billing plug-in (a billing service): only what IAPManager calls. It
// answers unpaid: a purchase comes back cancelled unless a test's own call sets PayForPurchases;
// prices come from the catalogue that IAPManager gives it, and none while BillingAvailable is off.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla
{
	public class MarketItem
	{
		public readonly string productId;
		public readonly string price;
		public readonly int tokens;

		public MarketItem(string productId, string price, int tokens)
		{
			this.productId = productId;
			this.price = price;
			this.tokens = tokens;
		}
	}

	public static class SoomlaStore
	{
		static readonly List<MarketItem> catalogue = new List<MarketItem>();
		public static bool BillingAvailable = true;
		public static bool PayForPurchases;
		public static event Action<MarketItem> OnMarketPurchase;
		public static event Action<MarketItem> OnMarketPurchaseCancelled;

		public static void Initialize(IEnumerable<MarketItem> items)
		{
			catalogue.Clear();
			catalogue.AddRange(items);
		}

		public static string GetMarketPrice(string productId)
		{
			MarketItem item = catalogue.FirstOrDefault(i => i.productId == productId);
			return BillingAvailable && item != null ? item.price : string.Empty;
		}

		public static void BuyMarketItem(string productId)
		{
			MarketItem item = catalogue.FirstOrDefault(i => i.productId == productId);
			UnityEngine.Debug.Log("Billing: purchase " + productId + (PayForPurchases && BillingAvailable ? " paid" : " cancelled"));
			if (item == null)
				return;
			if (PayForPurchases && BillingAvailable)
				OnMarketPurchase?.Invoke(item);
			else
				OnMarketPurchaseCancelled?.Invoke(item);
		}

		public static void Reset()
		{
			catalogue.Clear();
			BillingAvailable = true;
			PayForPurchases = false;
			OnMarketPurchase = null;
			OnMarketPurchaseCancelled = null;
		}
	}
}
