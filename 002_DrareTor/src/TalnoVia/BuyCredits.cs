/*
 * A shop button that grants coins or gems, paid either with in-game gold after a confirmation or
 * through a store product handled by Purchaser. Awake registers every instance with Purchaser. Buy
 * requires an internet connection and darkens the parent canvas while it starts the request.
 * AplicarCompra adds quantidade to the matching counter and saves it.
 */
using UnityEngine;
using DrareTor;
using UnityEngine.UI;
using TalnoVia;

namespace TalnoVia
{
    public class BuyCredits : MonoBehaviour
    {
        public enum moneyType
        {
            _virtual,
            _real
        }

        public enum tipoDeGanho
        {
            Coins,
            gems
        }

        public moneyType MoneyType;
        [HideDifferent("MoneyType", moneyType._virtual)]
        public float cost;
        [HideDifferent("MoneyType", moneyType._real)]
        public string productID;
        public tipoDeGanho Ganha;
        public int quantidade;

        [GetComponentHere(false)]
        public Text precoUIText;

        ScreenDarker screenDarker;

        public void Awake()
        {
            print("AWAKE " + productID);
            Purchaser.instance.AddProduct(this);
        }

        public void Buy()
        {
            // The connection check applies to both virtual and real payments.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MenuUtility.DisplayDialog("No internet connection! try again.", null, null, GetComponentInParent<Canvas>());
            }
            else
            {
                screenDarker = ScreenDarker.GoDarken(GetComponentInParent<Canvas>());

                if (MoneyType == moneyType._virtual)
                {
                    // Short on gold: only a notice is shown and nothing is charged.
                    if (GoldCounter.Value < cost)
                    {
                        if (HUD.rootTransform == null)
                        {
                            Debug.LogError("Você precisa adicionar o script HUD.cs ao canvas ao qual deseja fazer display dialog");
                        }
                        MenuUtility.DisplayDialog("You do not have enough money", null, null, GetComponentInParent<Canvas>());
                    }
                    else
                    {
                        MenuUtility.DisplayDialog("Do you want waste " + cost + " coins in " + quantidade + " " + ((Ganha == tipoDeGanho.Coins) ? "coins" : "gems") + "?", () =>
                        {
                            GoldCounter.instance.Subtract(cost);
                            AplicarCompra();
                        }, null, GetComponentInParent<Canvas>());
                    }

                }
                else
                {
                    // The grant happens only inside the callback passed to Purchaser.
                    Purchaser.instance.BuyByProductID(productID, () =>
                    {
                        AplicarCompra();
                    });
                }

                // Clears the darkening as soon as the dialog or the store request has been
                // started, not when the player answers.
                screenDarker.GoClear();
            }
            
        }

        /// <summary>
        /// Coins go to GoldCounter and anything else to GemCounter; each counter is then told to
        /// store its value.
        /// </summary>
        public void AplicarCompra()
        {
            if (Ganha == tipoDeGanho.Coins)
            {
                GoldCounter.instance.Add(quantidade);
                GoldCounter.instance.SalvarValueNoRegistro();
            }
            else
            {
                GemCounter.Instance.Add(quantidade);
                GemCounter.Instance.RestaurarOuSalvarValue();
            }
        }
    }
}
