/*
 * Starts the stage selection scene. When ads are not removed it shows a bottom banner whose clicks
 * log the current day to analytics; otherwise it hides the banner. It then builds the stage
 * buttons, and the back button calls StageSceneController.backToPack.
 */
using UnityEngine;
using System.Collections;
using Belravio;

//ステージシーンを管理します
public class StageSceneControllerWrapper : MonoBehaviour {
    [SerializeField] StageSceneController stageSceneController;  //ステージシーンコントローラ

    // Use this for initialization
    IEnumerator Start () {
        //広告
        if(!CommonData.saveData.adRemoved){
            AdManager.Instance.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Bottom);
            AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication += (AdCategory category) =>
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
        // Buttons are built after the banner setup, on the first frame of this coroutine.
        stageSceneController.putStageButtons();
        yield return null;
    }
		

	

    //Pushボタンが押された時の処理
    public void pushBack(){
        Debug.Log("pushBack");
        //パック画面にかえる
        stageSceneController.backToPack();
    }

}
