using TalnoVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests : WorldTest
    {
        /// <summary>
        /// Runs after the WorldTest base has emptied the world, so each test starts with a dialog
        /// prefab and 100 gold.
        /// </summary>
        public ShopTests()
        {
            Stage.DialogPrefab();
            PlayerPrefs.SetInt("Gold", 100);
        }

        /// <summary>
        /// Confirms the open dialog and steps one frame, then returns its message: the question
        /// when the purchase goes through, or a notice such as the shortage message.
        /// </summary>
        static string Yes()
        {
            var dialog = Stage.Dialog();
            dialog.Yes();
            Host.Step();
            return dialog.messageText.text;
        }

        /// <summary>
        /// False both for locked items and for items that are already activated.
        /// </summary>
        static bool On(Component item) => item.GetComponent<Button>().interactable;

        [Fact]
        public void BuyItemBuysWithCoinsAfterConfirmingAndManagesEquipSlotsAndStates()
        {
            // The axe is owned and equipped before loading, so it reads "Equiped" from the first
            // frame.
            PlayerPrefs.SetInt("Axe", 1);
            PlayerPrefs.SetString("Weapon", "Axe");
            BuyItem sword = null, axe = null, sword2 = null, potion = null;
            Stage.Scene("Shop", canvas =>
            {
                sword = Stage.Item<BuyItem>(canvas, "Sword", 30, "Weapon");
                axe = Stage.Item<BuyItem>(canvas, "Axe", 10, "Weapon");
                // Passing "Sword" leaves sword2 "Locked" and not clickable until the sword is
                // bought.
                sword2 = Stage.Item<BuyItem>(canvas, "Sword2", 60, "Weapon", "Sword");
                potion = Stage.Item<BuyItem>(canvas, "Potion", 20);
                potion.Duration = 3;
            });
            Host.LoadScene("Shop");
            Host.Step();
            Assert.Equal(("x30", "Equiped", "Locked", false), (sword.text.text, axe.text.text, sword2.text.text, On(sword2)));

            sword.Buy();
            // Gold stays at 100 while the dialog is open and drops to 100 - 30 = 70 only after
            // Yes.
            Assert.Equal((100f, "Do you want waste 30 coins in Sword?"), (GoldCounter.Value, Yes()));
            Assert.Equal(70, GoldCounter.Value);
            Assert.Equal(("Equiped", "Equip", "x60"), (sword.text.text, axe.text.text, sword2.text.text));
            Assert.True(On(axe) && On(sword2));

            // The axe is already owned, so Buy switches the equipped weapon without a dialog.
            axe.Buy();
            Assert.Equal(("Equip", "Equiped", "Axe"), (sword.text.text, axe.text.text, PlayerPrefs.GetString("Weapon")));
            potion.Buy();
            Yes();
            // 70 - 20 = 50 coins, and the potion's Duration of 3 is saved under its name.
            Assert.Equal((50f, 3, "Activated", false), (GoldCounter.Value, PlayerPrefs.GetInt("Potion"), potion.text.text, On(potion)));
            sword2.Buy();
            // Sword2 costs 60, which is more than 50, so gold stays unchanged and nothing is
            // saved.
            Assert.Equal("You do not have enough coins.", Yes());
            Assert.Equal((50f, 0), (GoldCounter.Value, PlayerPrefs.GetInt("Sword2")));
        }

        [Fact]
        public void RealMoneyItemsAreBoughtOnlyWhenTheBillingPaysAndNoAdsRemovesTheAds()
        {
            BuyItem cape = null, bow = null;
            BuyNoAds noAds = null;
            Stage.Scene("Shop", canvas =>
            {
                cape = Stage.Item<BuyItem>(canvas, "Cape", 0, product: "cape");
                bow = Stage.Item<BuyItem>(canvas, "Bow", 35);
                noAds = Stage.Item<BuyNoAds>(canvas, "noads", 0, product: "noads");
                noAds.destroyObjectOnBuy = noAds.gameObject;
            });
            Host.LoadScene("Shop");
            // The purchases are unpaid, so they are only recorded as requests and grant nothing.
            cape.Buy();
            noAds.Buy();
            Host.Step();
            Assert.Equal(new[] { "cape", "noads" }, Purchaser.instance.Requests);
            Assert.False(PlayerPrefs.HasKey("Cape") || PlayerPrefs.HasKey("noads") || noAds == null || AdmobManager.instance.BannerDestroyed);

            // PaysNextPurchase is set again before each Buy.
            Purchaser.instance.PaysNextPurchase = true;
            cape.Buy();
            Purchaser.instance.PaysNextPurchase = true;
            noAds.Buy();
            Host.Step();
            Assert.Equal((1, "Activated"), (PlayerPrefs.GetInt("Cape"), cape.text.text));
            // Unity's overloaded == reports a destroyed object as null, which shows that
            // destroyObjectOnBuy removed the noAds object.
            Assert.True(noAds == null && AdmobManager.instance.BannerDestroyed && AdmobManager.instance.InterstitialDestroyed);
            bow.Buy();
            Yes();
            // 100 - 35 = 65 shows that the real-money cape cost no coins.
            Assert.Equal((65f, "Activated"), (GoldCounter.Value, bow.text.text));
        }

        [Fact]
        public void BuyCreditsBuysCoinsWithMoneyOrGemsWithCoinsAndNeedsAConnection()
        {
            PlayerPrefs.SetInt("Gem", 1);
            BuyCredits coins = null, gems = null;
            Stage.Scene("Shop", canvas =>
            {
                coins = Stage.Ui("Coins", canvas).AddComponent<BuyCredits>();
                coins.MoneyType = BuyCredits.moneyType._real;
                coins.productID = "coins";
                coins.quantidade = 500;
                gems = Stage.Ui("Gems", canvas).AddComponent<BuyCredits>();
                gems.cost = 40;
                gems.Ganha = BuyCredits.tipoDeGanho.gems;
                gems.quantidade = 5;
            });
            Host.LoadScene("Shop");
            Host.Step();
            // The first, unpaid request leaves gold at 100; the paid one adds quantidade, so gold
            // becomes 600 and is saved.
            coins.Buy();
            Assert.Equal(100, GoldCounter.Value);
            Purchaser.instance.PaysNextPurchase = true;
            coins.Buy();
            Assert.Equal((600f, 600), (GoldCounter.Value, PlayerPrefs.GetInt("Gold")));

            // Gems cost coins, so the purchase asks first: 600 - 40 = 560 coins and 1 + 5 = 6
            // gems.
            gems.Buy();
            Assert.Equal("Do you want waste 40 coins in 5 gems?", Yes());
            Assert.Equal((560f, 6f, 6), (GoldCounter.Value, GemCounter.Instance._Value, PlayerPrefs.GetInt("Gem")));

            // With no connection the purchase shows a notice, and the request count stays at 2.
            Application.internetReachability = NetworkReachability.NotReachable;
            Purchaser.instance.PaysNextPurchase = true;
            coins.Buy();
            Assert.Equal("No internet connection! try again.", Yes());
            Assert.Equal((2, 560f), (Purchaser.instance.Requests.Count, GoldCounter.Value));
        }

        [Fact]
        public void BuyPowerUpBuysWithCoinsAndDisablesItsButton()
        {
            // Ice is already stocked, so its button starts disabled.
            PlayerPrefs.SetInt("PowerUp.Ice", 2);
            BuyPowerUp fire = null, ice = null;
            Stage.Scene("Level", canvas =>
            {
                canvas.gameObject.AddComponent<HUD>();
                fire = Stage.Ui("Fire", canvas).AddComponent<BuyPowerUp>();
                ice = Stage.Ui("Ice", canvas).AddComponent<BuyPowerUp>();
                foreach (var p in new[] { fire, ice })
                {
                    p.cost = 60;
                    p.Duration = 3;
                    p.buttonToDisable = p.gameObject.AddComponent<Button>();
                }
                ice.ItemName = "Ice";
            });
            Host.LoadScene("Level");
            Host.Step();
            Assert.False(On(ice));
            fire.Buy();
            // Fire leaves ItemName unset and is still named "FireBall" in the dialog and its key;
            // the purchase leaves 100 - 60 = 40 coins.
            Assert.Equal("Do you want waste 60 coins in FireBall?", Yes());
            Assert.Equal((40f, 3, "Fire Ball", false), (GoldCounter.Value, PlayerPrefs.GetInt("PowerUp.FireBall"), PlayerPrefs.GetString("EquipedPowerUp"), On(fire)));
            ice.Buy();
            // Ice also costs 60, which is more than the 40 left.
            Assert.Equal("You do not have enough coins.", Yes());
            Assert.Equal(40, GoldCounter.Value);
        }
    }
}
