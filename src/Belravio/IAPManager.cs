/*
 * In-app purchase manager: starts the store module (the store SDK adapter) with the products of
 * AppConfig.UnityIAP, serves each product's store metadata and buys products. A completed purchase
 * goes first to the callback object, made by reflection from UnityIAP.CallbackClassName, then to
 * the optional callback of Purchase; a refused purchase gives that callback false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Belravio
{
    /// <summary>
    /// ストアSDKアダプターのインターフェース。商品はストアの商品IDで扱う。
    /// </summary>
    public interface IIAPModule
    {
        /// <summary> 購入完了（商品ID, 購入情報） </summary>
        event Action<string, PurchaseEventArgs> PurchaseCompleted;

        /// <summary> 購入失敗（商品ID, 理由） </summary>
        event Action<string, string> PurchaseFailed;

        void Initialize(IList<AppConfig.IAPProductConfig> products);

        /// <summary> 商品情報。ストアから無ければnull </summary>
        IAPMetadata GetMetadata(string productId);

        /// <summary> 購入を開始する。結果はPurchaseCompleted/PurchaseFailedで通知 </summary>
        void Purchase(string productId);
    }

    /// <summary>
    /// 課金管理クラス
    /// </summary>
    public class IAPManager : ManagerBase<IAPManager>
    {
        /// <summary>
        /// Set by Setup and cleared by Release; GetMetadata and Purchase answer null or false while
        /// it is null.
        /// </summary>
        private IIAPModule _module;

        /// <summary>
        /// Made from UnityIAP.CallbackClassName; it stays null when that name is empty, is not
        /// found, or AppConfig has no UnityIAP block.
        /// </summary>
        private UnityIAPCallback _callbackObject;

        /// <summary>
        /// Maps each configured product to its config entry. A later entry with the same Name
        /// replaces the earlier one.
        /// </summary>
        private readonly Dictionary<IAPProduct, AppConfig.IAPProductConfig> _products =
            new Dictionary<IAPProduct, AppConfig.IAPProductConfig>();

        /// <summary>
        /// Reverse map from store product ID to product, so module events, which carry only the ID,
        /// can be matched to a product. If two entries share an ID, the later one wins.
        /// </summary>
        private readonly Dictionary<string, IAPProduct> _productIds = new Dictionary<string, IAPProduct>();

        /// <summary> 購入中の商品と結果の通知先 </summary>
        private readonly Dictionary<IAPProduct, Action<IAPProduct, bool>> _pending =
            new Dictionary<IAPProduct, Action<IAPProduct, bool>>();

        public static void Initialize<TModule>() where TModule : IIAPModule, new()
        {
            // CreateInstance releases and destroys any earlier manager first, so the old module's
            // events are unsubscribed before the new module starts.
            IAPManager manager = CreateInstance();
            manager.Setup(new TModule());
        }

        private void Setup(IIAPModule module)
        {
            _module = module;

            // Only entries whose Name parses reach the module. If AppConfig has no UnityIAP
            // settings, the list stays empty and the module is still initialized.
            var productList = new List<AppConfig.IAPProductConfig>();
            AppConfig config = AppConfig.Instance;
            if (config == null || config.UnityIAP == null)
            {
                Debug.LogError("IAPManager: no UnityIAP settings in AppConfig");
            }
            else
            {
                if (config.UnityIAP.Products != null)
                {
                    foreach (AppConfig.IAPProductConfig item in config.UnityIAP.Products)
                    {
                        // The Name must match an IAPProduct name exactly, case included. Entries
                        // that do not match are skipped and not sent to the store.
                        if (!Enum.TryParse(item.Name, false, out IAPProduct product))
                        {
                            Debug.LogWarning("IAPManager: unknown product '" + item.Name + "'");
                            continue;
                        }

                        _products[product] = item;
                        _productIds[item.ProductId] = product;
                        productList.Add(item);
                    }
                }

                _callbackObject = CreateCallbackObject(config.UnityIAP.CallbackClassName);
            }

            // The handlers are attached before Initialize, so a purchase result the module reports
            // while initializing is already handled.
            _module.PurchaseCompleted += HandlePurchaseCompleted;
            _module.PurchaseFailed += HandlePurchaseFailed;
            _module.Initialize(productList);
        }

        protected override void Release()
        {
            if (_module != null)
            {
                // Unsubscribing keeps a replaced module's later events from reaching this released
                // manager.
                _module.PurchaseCompleted -= HandlePurchaseCompleted;
                _module.PurchaseFailed -= HandlePurchaseFailed;
                _module = null;
            }

            // Callbacks still waiting are dropped and are never called.
            _pending.Clear();
        }

        /// <summary>
        /// 購入完了処理クラスを名前から生成する（読み込み済みのアセンブリから探す）
        /// </summary>
        private static UnityIAPCallback CreateCallbackObject(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                return null;
            }

            // Assembly.GetType needs the full type name, namespace included. The first loaded
            // assembly that has a matching type implementing UnityIAPCallback wins.
            // Activator.CreateInstance needs a public parameterless constructor.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false);
                if (type != null && typeof(UnityIAPCallback).IsAssignableFrom(type))
                {
                    return (UnityIAPCallback)Activator.CreateInstance(type);
                }
            }

            Debug.LogError("IAPManager: callback class '" + className + "' not found");
            return null;
        }

        /// <summary> 商品情報を取得する。ストアから無ければnull </summary>
        public IAPMetadata GetMetadata(IAPProduct product)
        {
            // Returns null for a product not in the config. Otherwise it returns the module's
            // answer, which may itself be null.
            if (_module == null || !_products.TryGetValue(product, out AppConfig.IAPProductConfig item))
            {
                return null;
            }

            return _module.GetMetadata(item.ProductId);
        }

        /// <summary>
        /// 購入する。完了時は購入完了処理クラス、続いてcallback(product, true)。
        /// 失敗時はcallback(product, false)。
        /// </summary>
        public void Purchase(IAPProduct product, Action<IAPProduct, bool> callback)
        {
            // Products that are not configured are refused at once. The callback gets false
            // synchronously, and the module is never asked.
            if (_module == null || !_products.TryGetValue(product, out AppConfig.IAPProductConfig item))
            {
                Debug.LogWarning("IAPManager: cannot purchase " + product);
                if (callback != null)
                {
                    callback(product, false);
                }

                return;
            }

            // A second Purchase of the same product before the first result replaces the stored
            // callback, so only the newer callback hears the outcome.
            _pending[product] = callback;
            _module.Purchase(item.ProductId);
        }

        private void HandlePurchaseCompleted(string productId, PurchaseEventArgs e)
        {
            // A store ID that is not in the config is only logged. Neither the callback object nor
            // any Purchase callback runs.
            if (productId == null || !_productIds.TryGetValue(productId, out IAPProduct product))
            {
                Debug.LogWarning("IAPManager: purchase of unknown product '" + productId + "'");
                return;
            }

            Debug.Log("IAPManager: purchased " + product);
            if (_callbackObject != null)
            {
                // An exception from the game's handler is logged, so the Purchase callback below
                // still gets true.
                try
                {
                    _callbackObject.OnPurchasedProcess(product, e);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }

            // 購入開始していない購入（復元など）は通知先が無い
            if (_pending.TryGetValue(product, out Action<IAPProduct, bool> callback))
            {
                // The entry is removed before the callback runs. If the callback starts a new
                // purchase of the same product, its fresh entry is not removed afterwards.
                _pending.Remove(product);
                if (callback != null)
                {
                    callback(product, true);
                }
            }
        }

        private void HandlePurchaseFailed(string productId, string reason)
        {
            // The failure is logged before the product lookup, so failures for unknown IDs still
            // show in the log.
            Debug.Log("IAPManager: purchase of '" + productId + "' failed: " + reason);
            if (productId == null || !_productIds.TryGetValue(productId, out IAPProduct product))
            {
                return;
            }

            // A failure for a purchase not started through Purchase has no waiting callback and is
            // only logged.
            if (_pending.TryGetValue(product, out Action<IAPProduct, bool> callback))
            {
                _pending.Remove(product);
                if (callback != null)
                {
                    callback(product, false);
                }
            }
        }
    }
}
