/*
 * The in-app purchase types: the products the game sells (AppConfig names them), the store product
 * kinds, the store's metadata for a product, and the game's handler of completed purchases.
 */
using UnityEngine.Purchasing;

namespace Belravio
{
    /// <summary> 課金アイテム（AppConfigのProducts.Nameと同名） </summary>
    public enum IAPProduct
    {
        erase_3hints,
        erase_15hints,
        erase_30hints,
        erase_63hints,
        erase_adsblock,
    }

    /// <summary> ストアの商品種別 </summary>
    public enum IAPProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    /// <summary>
    /// ストアから取得した商品情報
    /// </summary>
    public class IAPMetadata
    {
        /// <summary> 通貨記号付きの価格（例: "¥120"） </summary>
        public string LocalizedPriceString { get; set; }
    }

    /// <summary>
    /// 購入完了時の処理。AppConfig.UnityIAP.CallbackClassNameのクラスが実装する。
    /// </summary>
    public interface UnityIAPCallback
    {
        bool OnPurchasedProcess(IAPProduct product, PurchaseEventArgs e);
    }
}
