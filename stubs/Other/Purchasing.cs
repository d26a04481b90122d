// Stand-in for the billing plugin (Unity IAP's ProductType and the game's Purchaser): it never charges and answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}

public class Purchaser
{
    // Recreated by Host.Reset.
    public static Purchaser instance = new Purchaser();

    // Only a test's own call sets this; the next purchase then succeeds once.
    public bool PaysNextPurchase;

    // Host/test view: the products registered and the product ids asked for.
    public List<MonoBehaviour> Products { get; } = new List<MonoBehaviour>();
    public List<string> Requests { get; } = new List<string>();

    public void AddProduct(MonoBehaviour product) => Products.Add(product);

    // Records the request; onPurchased runs only when PaysNextPurchase was set, otherwise the purchase is unpaid.
    public void BuyByProductID(string productId, Action onPurchased)
    {
        Requests.Add(productId);
        if (PaysNextPurchase)
        {
            PaysNextPurchase = false;
            onPurchased?.Invoke();
        }
    }
}
