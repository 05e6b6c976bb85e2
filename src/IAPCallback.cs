/*
 * Handles a completed Unity IAP purchase by mapping the product to its reward. Hint packs open the
 * shop's hint-bought dialog with 3, 15, 30 or 63 hints. Ad removal shows its dialog, saves the
 * flag and turns off the banner and the resume interstitial. Returns true when handling finished
 * and false if anything inside the try threw.
 */
using Belravio;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPCallback : UnityIAPCallback
{
    public bool OnPurchasedProcess(IAPProduct product, PurchaseEventArgs e)
    {
        // The shop is looked up by object name on each purchase, so an object named exactly
        // ShopController must be in the loaded scene.
        ShopController shopController = GameObject.Find("ShopController").GetComponent<ShopController>();

        try
        {
            switch (product)
            {
                case IAPProduct.erase_3hints:
                    Debug.Log("erase_3hints");
                    shopController.showHintBuyDialog(3);
                    break;
                case IAPProduct.erase_15hints:
                    Debug.Log("erase_15hints");
                    shopController.showHintBuyDialog(15);
                    break;
                case IAPProduct.erase_30hints:
                    Debug.Log("erase_30hints");
                    shopController.showHintBuyDialog(30);
                    break;
                case IAPProduct.erase_63hints:
                    Debug.Log("erase_63hints");
                    shopController.showHintBuyDialog(63);
                    break;
                case IAPProduct.erase_adsblock:
                    Debug.Log("erase_adsblock");
                    shopController.showAdRemoveDialog();
                    // The flag is set and saved before any ads are switched off; only the banner
                    // and the resume interstitial are disabled here.
                    CommonData.saveData.adRemoved = true;
                    CommonData.Save();
                    AdManager.Instance.HideBannerAd(AdCategory.banner);
                    AdCategory[] list =
                    {
                        AdCategory.interstitialResume
                    };
                    AdManager.Instance.DisableAds(list);
                    break;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }
}
