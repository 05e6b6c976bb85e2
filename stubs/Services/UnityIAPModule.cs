/*
 * Stand-in for the Unity IAP store adapter (no network, no store): it has no price list, so every
 * product's metadata is null, and it answers every purchase as not paid. Nothing here completes a
 * purchase.
 */
using System;
using System.Collections.Generic;
using Belravio;
using UnityEngine;
using UnityEngine.Purchasing;

public class UnityIAPModule : IIAPModule
{
    // Never raised: this store never completes a purchase.
#pragma warning disable 0067
    public event Action<string, PurchaseEventArgs> PurchaseCompleted;
#pragma warning restore 0067
    public event Action<string, string> PurchaseFailed;

    public void Initialize(IList<AppConfig.IAPProductConfig> products)
    {
        Debug.Log("[Unity IAP stand-in] started with " + (products != null ? products.Count : 0) + " products");
    }

    public IAPMetadata GetMetadata(string productId)
    {
        // 価格表が無い
        return null;
    }

    public void Purchase(string productId)
    {
        Debug.Log("[Unity IAP stand-in] purchase of " + productId + " not paid");
        if (PurchaseFailed != null)
        {
            PurchaseFailed(productId, "not paid (store stand-in)");
        }
    }
}
