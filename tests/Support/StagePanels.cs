using TalnoVia;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Tests
{
    public static partial class Stage
    {
        public static Canvas Canvas() => new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();

        public static GameObject Ui(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go;
        }

        public static Text Text(Transform parent) => Ui("Text", parent).AddComponent<Text>();

        /// <summary>
        /// A panel under the canvas (made in a scene builder, so Awake sees its name).
        /// </summary>
        public static T Panel<T>(Transform canvas, string uniqueName, bool destroyOnClose = false) where T : CallablePanel
        {
            var p = Ui(uniqueName, canvas).AddComponent<T>();
            p.rectTransform = (RectTransform)p.transform;
            p.UniqueName = uniqueName;
            p.DestroyOnClose = destroyOnClose;
            return p;
        }

        public static DisplayDialog Dialog() => UnityEngine.Object.FindObjectOfType<DisplayDialog>();

        /// <summary>
        /// A scene with audio, the camera rig, the gold and gem counters and a canvas that build fills.
        /// </summary>
        public static void Scene(string name, System.Action<Transform> build, int index = -1) => Host.RegisterScene(name, () =>
        {
            Audio();
            Manager();
            new GameObject("Gold").AddComponent<Text>().gameObject.AddComponent<GoldCounter>();
            new GameObject("Gems").AddComponent<Text>().gameObject.AddComponent<GemCounter>();
            build(Canvas().transform);
        }, index);

        /// <summary>
        /// Registers the "DisplayDialogPrefab" prefab.
        /// </summary>
        public static void DialogPrefab()
        {
            Host.Prefab("DisplayDialogPrefab", p =>
            {
                var d = p.AddComponent<RectTransform>().gameObject.AddComponent<DisplayDialog>();
                d.rectTransform = (RectTransform)p.transform;
                d.messageText = Text(p.transform);
                d.YesButton = Ui("Yes", p.transform);
                d.NoButton = Ui("No", p.transform);
                d.OKButton = Ui("OK", p.transform);
            });
        }

        /// <summary>
        /// A shop button selling an item for coins, or for real money given a product; equipables are not consumable.
        /// </summary>
        public static T Item<T>(Transform canvas, string register, float cost, string slot = "", string required = "", string product = null) where T : BuyItem
        {
            var item = Ui(register, canvas).AddComponent<T>();
            item.gameObject.AddComponent<Button>();
            item.text = Text(item.transform);
            item.registerName = item.ItemName = register;
            item.cost = cost;
            item.equipableID = slot;
            item.requiredRegister = required;
            item.ProductType = slot == "" ? ProductType.Consumable : ProductType.NonConsumable;
            item.MoneyType = product == null ? BuyItem.moneyType._virtual : BuyItem.moneyType._real;
            item.productID = product;
            return item;
        }
    }
}
