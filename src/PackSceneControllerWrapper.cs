/*
 * Starts the pack selection scene. Unless ads were removed, it shows a bottom banner ad and logs
 * clicks on it to analytics; otherwise it hides the banner. It then has PackSceneController place
 * the pack buttons. The click handler is kept in a field so OnDestroy can detach exactly that
 * delegate from the shared banner listener, and the back button hands control to
 * PackSceneController.
 */
using UnityEngine;
using System.Collections;
using Belravio;

//パックシーンを管理します
public class PackSceneControllerWrapper : MonoBehaviour {
    [SerializeField] PackSceneController packSceneController;  //パックシーンコントローラ
    /// <summary>
    /// Holds the same delegate instance that was added, since -= needs that instance; stays null
    /// when ads are removed.
    /// </summary>
    System.Action<AdCategory> bannerClicked;  //バナーのクリック時処理

    // Use this for initialization
    IEnumerator Start () {
        //広告
        if(!CommonData.saveData.adRemoved){
            AdManager.Instance.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Bottom);
            AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication += bannerClicked = (AdCategory category) =>
            {
                //Analytics送信
                Debug.Log("Banner clicked");
                AnalyticsParameter[] param = new AnalyticsParameter[1];
                param[0] = new AnalyticsParameter(ConstantValue.FBPARAM_DAY, string.Empty+CommonData.day);
                AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_BN, param);
            };
            AdManager.Instance.ShowBannerAd(AdCategory.banner);
        }else{
            AdManager.Instance.HideBannerAd(AdCategory.banner);
        }
        //パックボタンの初期化
        packSceneController.putPackButtons();
        yield return null;
    }

    void OnDestroy(){
        //シーンが終わったらバナーのクリック時処理を外す
        AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication -= bannerClicked;
    }
	
    //Pushボタンが押された時の処理
    public void pushBack(){
        Debug.Log("pushBack");
        //初期画面にかえる
        packSceneController.backToTop();
    }
}
