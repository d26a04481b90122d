/*
 * A BuyItem that removes ads. If the "noads" key is already above zero, it destroys
 * destroyObjectOnBuy and skips all setup. After a purchase it also destroys the banner and
 * interstitial ads.
 */
using UnityEngine;

namespace TalnoVia
{
    public class BuyNoAds : BuyItem
    {
        public GameObject destroyObjectOnBuy;
        public override void Awake()
        {
            if(PlayerPrefs.HasKey("noads") && PlayerPrefs.GetInt("noads") > 0)
            {
                Destroy(destroyObjectOnBuy);
            }
            else
            {
                // Purchaser registration and button state are set up only while ads are not yet
                // bought.
                base.Awake();
            }
        }

        public override void AplicarCompra()
        {
            base.AplicarCompra();
            AdmobManager.instance.DestroyBanner();
            AdmobManager.instance.DestroyInterstitial();
            Destroy(destroyObjectOnBuy);
        }
    }
}
