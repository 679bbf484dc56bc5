/*
 * Awake gives the pack table to SoomlaStore and subscribes to its purchase events. MakePurchase
 * buys a pack by its index, and the purchase event passes the bought item's token count to
 * ClueManager.
 */
using Soomla;
using UnityEngine;

public enum TokenPack
{
    TINY,
    SMALL,
    MED,
}

/// <summary>
/// Sells the token packs through the billing plug-in; only a purchase the store reports complete
/// adds its tokens.
/// </summary>
public class IAPManager : Singleton<IAPManager>
{
    /// <summary>
    /// The order matches TokenPack: index 0 (TINY) is the 50-token pack and index 2 (MED) the
    /// 250-token one.
    /// </summary>
    static readonly MarketItem[] packs =
    {
        new MarketItem("com.seltetia.guessystars.cluetokensx50", "$2.99", 50),
        new MarketItem("com.seltetia.guessystars.cluetokensx125", "$9.99", 125),
        new MarketItem("com.seltetia.guessystars.cluetokensx250", "$19.99", 250),
    };

    void Awake()
    {
        SoomlaStore.OnMarketPurchase += OnMarketPurchase;
        SoomlaStore.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
        SoomlaStore.Initialize(packs);
    }

    /// <summary>
    /// The store's events are static, so without this a destroyed manager would stay subscribed.
    /// </summary>
    void OnDestroy()
    {
        SoomlaStore.OnMarketPurchase -= OnMarketPurchase;
        SoomlaStore.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
    }

    public string GetPurchasePrice(string productId)
    {
        return SoomlaStore.GetMarketPrice(productId);
    }

    /// <summary>
    /// An index outside 0 to 2 throws before the store is called.
    /// </summary>
    public void MakePurchase(int pack)
    {
        SoomlaStore.BuyMarketItem(packs[pack].productId);
    }

    void OnMarketPurchase(MarketItem item)
    {
        Singleton<ClueManager>.Instance.AddPurchaseTokens(item.tokens);
    }

    void OnMarketPurchaseCancelled(MarketItem item)
    {
        Debug.Log("Purchase cancelled " + item.productId);
    }
}
