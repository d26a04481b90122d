using UnityEngine;
using UnityEngine.UI;
using DrareTor;
using TalnoVia;
using UnityEngine.Purchasing;

namespace TalnoVia
{
    /// <summary>
    /// Shop entry backed by a PlayerPrefs int under registerName, where an absent key means not
    /// bought. Every live instance joins InitializeAll, so one purchase refreshes all buttons.
    /// </summary>
    public class BuyItem : MonoBehaviour
    {
        /// <summary>
        /// Anote isso: assim que quando você deleta um botão que estava fazendo parte deste evento/delegate, ele não quebra.
        /// </summary>
        public delegate void initializeDelegate();
        public enum moneyType
        {
            _virtual,
            _real
        }

        [Tooltip("Indica se o item é consumivel ou não, mas não terá uso essa distinção, creio.")]
        public ProductType ProductType;
        public moneyType MoneyType;
        [HideDifferent("MoneyType", moneyType._virtual)]
        public float cost;
        [HideDifferent("MoneyType", moneyType._real)]
        public string productID;
        /// <summary>
        /// Private and fetched with GetComponent in Awake, so this component must sit on the
        /// Button's GameObject.
        /// </summary>
        [HideDifferent("MoneyType", moneyType._real)]
        Button buttonToDisable;
        public Text text;
        public Image CoinIcon;

        bool bought;
        ScreenDarker screenDarker;
        public string registerName = string.Empty;
        public string ItemName = string.Empty;
        /// <summary>
        /// Caso a janela seja como uma roleta e 1 é requerido para o outro aparecer, como uma roleta, se você n tem a1 não vê a2.
        /// </summary>
        public string requiredRegister = string.Empty;
        /// <summary>
        /// Duração em numero de partidas, 1 significa q dura 1 partida, Inifinite significa que é eterno
        /// </summary>
        [Tooltip("Duração em numero de partidas, 1 significa q dura 1 partida, Inifinite significa que é eterno")]
        public int Duration = 1;
        /// <summary>
        /// Equipamento de algo de igual intuito, único slot para itens, assim quando você compra/Equipa, todos voltam a ter opção de compra e o q você equipa fica "equiped"
        /// </summary>
        [Tooltip("Identifica itens equipaveis, de modo que a ID identifica qual o slot, por exemplo se aqui for Main Weapon, todos os itens q possuem esse equipable id compartilharão o mesmo slot, de modo que, se você equipar um o outro desequipa e aparece o botão equip para que você o equipe sem ter que comprar denovo.")]
        public string equipableID = string.Empty;

        public static event initializeDelegate InitializeAll;
        public virtual void Awake()
        {
            if (MoneyType == moneyType._real)
            {
                Purchaser.instance.AddProduct(this);
                if (CoinIcon != null)
                {
                    CoinIcon.enabled = false;
                }
            }
            // Must be set before Initialize, because every state setter uses it.
            buttonToDisable = GetComponent<Button>();
            // Unsubscribed in OnDestroy, so a destroyed button is never refreshed.
            InitializeAll += Initialize;
            Initialize();
        }

        public void Initialize()
        {
            // GetInt returns 0 for a missing key, so absent and zero read the same here.
            int aux = PlayerPrefs.GetInt(registerName);

            // An unlocked consumable with no remaining count goes back on sale.
            if (requiredRegister == string.Empty && aux == 0 && ProductType == ProductType.Consumable)
            {
                SetToBuyable();
            }
            else if (requiredRegister == string.Empty || (PlayerPrefs.HasKey(requiredRegister) && PlayerPrefs.GetInt(requiredRegister) > 0))
            {
                if (PlayerPrefs.HasKey(registerName))
                {
                    // A stored NonConsumable key counts as owned whatever its value.
                    if ((aux > 0) || ProductType == ProductType.NonConsumable)
                    {
                        bought = true;
                        if (equipableID != string.Empty)
                        {
                            SetToEquipable();
                        }
                        else
                        {
                            SetToActivated();
                        }
                    }
                }
                else
                {
                    SetToBuyable();
                }
            }

            else
            {
                SetToDisabled();
            }
        }

        public static void InitializeAllByExternal()
        {
            if (InitializeAll != null)
                InitializeAll();
        }

        private void SetToEquipable()
        {
            //Se a chave equipable id está registrado e o equipable id = ao nome que desejamos ser identificado.
            if (PlayerPrefs.HasKey(equipableID) && PlayerPrefs.GetString(equipableID) == registerName) //Se esse item é o equipado, destiva opção de equipar ele e avisa que esse item já está "equiped"
            {
                text.text = "Equiped";
                buttonToDisable.interactable = false;
            }
            else //Se não está equipado, então habilita opção de equipar item
            {
                text.text = "Equip";
                buttonToDisable.interactable = true;
            }
            if (CoinIcon != null)
            {
                CoinIcon.transform.gameObject.SetActive(false);
            }
        }

        private void SetToBuyable()
        {
            if (CoinIcon != null)
            {
                CoinIcon.transform.gameObject.SetActive(true);
            }
            buttonToDisable.interactable = true;

            if (text != null && MoneyType == moneyType._virtual)
            {
                // Only virtual-price items write their price here, e.g. cost 250 shows "x250".
                text.text = "x" + cost;
            }
            print("SetToBuyable -> " + MoneyType + " / " + cost + " /  " + (text != null ? text.text : string.Empty) + " / " + registerName);
        }

        private void SetToActivated()
        {
            if (CoinIcon != null)
            {
                CoinIcon.transform.gameObject.SetActive(false);
            }
            if (text != null)
            {
                text.text = "Activated";
            }
            buttonToDisable.interactable = false;
        }

        private void SetToDisabled()
        {
            if (CoinIcon != null)
            {
                CoinIcon.transform.gameObject.SetActive(false);
            }
            if (text != null)
            {
                text.text = "Locked";
            }
            buttonToDisable.interactable = false;
        }

        public void Buy()
        {
            screenDarker = ScreenDarker.GoDarken(GetComponentInParent<Canvas>());

            // Once bought, the same button equips the item instead of buying it again.
            if (!bought)
            {
                if (MoneyType == moneyType._virtual)
                {
                    if (GoldCounter.Value < cost)
                    {
                        if (HUD.rootTransform == null)
                        {
                            Debug.LogError("Você precisa adicionar o script HUD.cs ao canvas ao qual deseja fazer display dialog");
                        }
                        MenuUtility.DisplayDialog("You do not have enough coins.", null, null, GetComponentInParent<Canvas>());
                    }
                    else
                    {
                        // Gold is only taken inside the confirm callback, so declining buys
                        // nothing.
                        MenuUtility.DisplayDialog("Do you want waste " + cost + " coins in " + ItemName + "?", () =>
                        {
                            GoldCounter.instance.Subtract(cost);
                            AplicarCompra();
                            print("<color=magenta>SEU REGISTRO " + registerName + " FOI COMPRADO COM DINHEIRO VIRTUAL.</color>");
                        }, null, GetComponentInParent<Canvas>());
                    }

                }
                else
                {
                    // The item is granted only when Purchaser runs this success callback.
                    Purchaser.instance.BuyByProductID(productID, () =>
                    {
                        AplicarCompra();
                        print("<color=magenta>SEU REGISTRO " + registerName + " FOI COMPRADO COM DINHEIRO REAL.</color>");
                    });
                }
            }
            else
            {
                //item já foi comprado, logo este é o botão equipar
                if (equipableID != string.Empty)
                {
                    print("Equipando item: " + registerName);
                    //Salvando ultimo equipado
                    PlayerPrefs.SetString(equipableID, registerName);
                    Initialize();
                }
            }

            // Refreshes every live button, e.g. others sharing equipableID. This runs before a
            // dialog is confirmed, and AplicarCompra raises the event again once the purchase
            // lands.
            if (InitializeAll != null)
                InitializeAll();
            

            screenDarker.GoClear();
        }

        /// <summary>
        /// Salvando no registro que você comprou tal item
        /// </summary>
        public virtual void AplicarCompra()
        {
            print("Aplicando compra: " + registerName);
            // Consumables store Duration clamped to 1..999999999, so 0 or a negative value still
            // grants one; non-consumables always store 999999999.
            PlayerPrefs.SetInt(registerName, ((ProductType == ProductType.Consumable) ? Mathf.Clamp(Duration, 1, 999999999) : 999999999));

            if (equipableID != string.Empty)
            {
                // Buying an equipable also equips it, taking the slot from its previous holder.
                PlayerPrefs.SetString(equipableID, registerName);
            }
            if (InitializeAll != null)
                InitializeAll();
        }

        private void OnDestroy()
        {
            InitializeAll -= Initialize;
        }
    }
}
