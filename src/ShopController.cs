/*
 * Builds the in-game shop dialog on the canvas and wires its buttons to IAPManager purchases and a
 * rewarded video. openShop hides the game board, suspends the resume interstitial and inserts the
 * shop two places before the end of the canvas children; closeShop undoes those steps.
 * showHintGetDialog and showHintBuyDialog add hints to the save data and save it. They then open a
 * result dialog through showDialogTemplate, which slides in over a fading shade and whose OK
 * button runs removeHintDialog. That close step may show a stage-end interstitial before asking
 * GameSceneController to load the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Belravio;

//メインシーンのショップの処理を管理します
public class ShopController : MonoBehaviour {
    [SerializeField] GameObject shopPrefab;  //ショップダイアログプレハブ
    [SerializeField] GameObject canvas; //キャンバス
    [SerializeField] GameObject gameBoard;  //ゲームボード
    /// <summary>
    /// Only the most recent shop instance is kept here; closeShop hides and destroys whatever this
    /// points to.
    /// </summary>
    GameObject shopDialog;  //ショップダイアログのインスタンス

	[SerializeField] GameObject hintPrefab;  //ヒント入手ダイアログプレハブ
	[SerializeField] GameObject shade;  //シェード
    [SerializeField] GameObject hintBadge;  //ヒント表示用バッジ更新が必要
    /// <summary>
    /// Set by each showDialogTemplate call and read by removeHintDialog, so the close animation
    /// acts on the latest result dialog.
    /// </summary>
    GameObject hintDialog;  //ヒント入手ダイアログのインスタンス

	// ショップを開く
	public void openShop()
    {
        //広告を無効に
        AdCategory[] notUseAdsCategorys={AdCategory.interstitialResume};
        // Suspends the resume interstitial while the shop is open; closeShop re-enables the same
        // category.
        AdManager.Instance.DisableAds(notUseAdsCategorys);

        //ゲームボードを無効に
        gameBoard.SetActive(false);
		//プレハブの生成
		shopDialog = Object.Instantiate(shopPrefab);
		//プレハブの親子関係を設定
		shopDialog.transform.SetParent(canvas.transform);
		//スケールが勝手に変わってしまうのを防ぐ
		shopDialog.transform.localScale = Vector3.one;
		//プレハブの座標を初期化
		shopDialog.transform.localPosition = new Vector3(0, 0, 0);

        //restoreボタンは無効
        shopDialog.transform.Find("btnRestore").gameObject.SetActive(false);
        
        //ボタン
        shopDialog.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => { closeShop(); });  //閉じる処理
        // Listeners are added to the freshly instantiated dialog, so each opening starts with its
        // own set of handlers.
        shopDialog.transform.Find("Hint1Container").transform.Find("PlayAds").
            GetComponent<Button>().onClick.AddListener(() => { doReward(); });  //広告視聴
        shopDialog.transform.Find("Hint3Container").transform.Find("BuyHints").
            GetComponent<Button>().onClick.AddListener(() => { doHint3(); });  //3個
        shopDialog.transform.Find("Hint15Container").transform.Find("BuyHints").
                GetComponent<Button>().onClick.AddListener(() => { doHint15(); });  
        shopDialog.transform.Find("Hint30Container").transform.Find("BuyHints").
            GetComponent<Button>().onClick.AddListener(() => { doHint30(); });  
        shopDialog.transform.Find("Hint63Container").transform.Find("BuyHints").
            GetComponent<Button>().onClick.AddListener(() => { doHint63(); });   
        shopDialog.transform.Find("AdBlock").transform.Find("BuyAdBlock").
                GetComponent<Button>().onClick.AddListener(() => { doAdblock(); });
        shopDialog.transform.Find("btnRestore").
            GetComponent<Button>().onClick.AddListener(() => { doRestore(); });

        //価格表示
        Debug.Log("h3:" + GetMetaPrice(IAPProduct.erase_3hints));
        Debug.Log("h15:" + GetMetaPrice(IAPProduct.erase_15hints));
        Debug.Log("h30:" + GetMetaPrice(IAPProduct.erase_30hints));
        Debug.Log("h63:" + GetMetaPrice(IAPProduct.erase_63hints));
        Debug.Log("ad:" + GetMetaPrice(IAPProduct.erase_adsblock));
        // Each label is the first child of its buy button; GetMetaPrice yields an empty string
        // when the store has no metadata for the product, which leaves the label blank.
        shopDialog.transform.Find("Hint3Container").transform.Find("BuyHints").transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText(GetMetaPrice(IAPProduct.erase_3hints));
        shopDialog.transform.Find("Hint15Container").transform.Find("BuyHints").transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText(GetMetaPrice(IAPProduct.erase_15hints));
        shopDialog.transform.Find("Hint30Container").transform.Find("BuyHints").transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText(GetMetaPrice(IAPProduct.erase_30hints));
        shopDialog.transform.Find("Hint63Container").transform.Find("BuyHints").transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText(GetMetaPrice(IAPProduct.erase_63hints));
        shopDialog.transform.Find("AdBlock").transform.Find("BuyAdBlock").transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText(GetMetaPrice(IAPProduct.erase_adsblock));
        //広告削除購入後は削除しない
        if (CommonData.saveData.adRemoved)
        {
            // Once ads are removed, the ad-block Button component is disabled, so the button stays
            // visible but no longer reacts to clicks.
            shopDialog.transform.Find("btnRestore").gameObject.SetActive(false);
            shopDialog.transform.Find("AdBlock").transform.Find("BuyAdBlock").GetComponent<Button>().enabled = false;
        }
        //プレハブをヒントバッジ表示とUIのヒントカウントボタンの次にする
        shopDialog.transform.SetSiblingIndex(shopDialog.transform.GetSiblingIndex() - 2);
    }

    //価格取得
    string GetMetaPrice(IAPProduct id)
    {
        // Returns the store's localized price text, or an empty string when IAPManager has no
        // metadata for the id.
        IAPMetadata meta = IAPManager.Instance.GetMetadata(id);
        if (meta != null) {
            Debug.Log("GetMetaTitle : " + meta.LocalizedPriceString);
            return meta.LocalizedPriceString;
        }
        return string.Empty;
    }

    //閉じる処理
    void closeShop()
    {
        //広告を有効に戻す
        AdCategory[] notUseAdsCategorys={AdCategory.interstitialResume};
        AdManager.Instance.EnableAds(notUseAdsCategorys);

        Debug.Log("closeShop");
        // Hidden first because Destroy only takes effect at the end of the frame; the board is
        // restored in between.
        shopDialog.SetActive(false);
        //ゲームボードを元に戻す
        gameBoard.SetActive(true);
        Destroy(shopDialog);
    }
    //ヒント3個購入
    void doHint3() {
        Debug.Log("doHint3");
        // No callback is passed, so this method does not react to the purchase outcome itself.
        IAPManager.Instance.Purchase(IAPProduct.erase_3hints, null);
    }
    //ヒント15個購入
    void doHint15(){
        Debug.Log("doHint15");
        IAPManager.Instance.Purchase(IAPProduct.erase_15hints, null);
    }
    //ヒント30個
    void doHint30(){
        Debug.Log("doHint30");
        IAPManager.Instance.Purchase(IAPProduct.erase_30hints, null);
    }
    //ヒント63個
    void doHint63(){
        Debug.Log("doHint63");
        IAPManager.Instance.Purchase(IAPProduct.erase_63hints, null);
    }
    //広告削除
    void doAdblock(){
        Debug.Log("doAdblock");
        // These flags let showAdRemoveDialog choose the purchase title instead of the restore
        // title.
        CommonData.isAdremove = true;
        CommonData.isRestore = false;
        IAPManager.Instance.Purchase(IAPProduct.erase_adsblock, null);
    }
    //リストア
    void doRestore(){
        Debug.Log("doHint63");
    }
    public void onRestoreAction(bool result)
    {
    }

    //広告視聴
    void doReward(){
        AnalyticsParameter[] param;
        // Nothing happens beyond a log when the rewarded video is not yet loaded.
        if(AdManager.Instance.IsRewardBasedVideoAdLoaded( AdCategory.reward )){
            Debug.Log("reward ready");
            param = new AnalyticsParameter[2];
            param[0] = new AnalyticsParameter(ConstantValue.FBPARAM_DAY, string.Empty+CommonData.day);
            // The stage label is the pack's name followed by the stage index, so currentStage 3
            // appends "3". The callback captures it for the second event.
            var stage = ConstantValue.PACKNAMES[CommonData.saveData.currentPack]+CommonData.saveData.currentStage;
            param[1] = new AnalyticsParameter(ConstantValue.FBPARAM_STAGE, stage );
            AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADSW_RW, param);

            AdManager.Instance.ShowRewardBasedVideoAd(AdCategory.reward, (category, isShown, isRewarded) =>
            {
                // Only a completed reward grants a hint: one hint through showHintGetDialog, which
                // also saves and refreshes the badge.
                if (isRewarded)
                {
                    Debug.Log("rewarded");
                    param = new AnalyticsParameter[2];
                    param[0] = new AnalyticsParameter(ConstantValue.FBPARAM_DAY, string.Empty+CommonData.day);
                    param[1] = new AnalyticsParameter(ConstantValue.FBPARAM_STAGE, stage);
                    AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADWT_RW, param);
					showHintGetDialog(1);
                }
                else
                {
                    Debug.Log("not rewarded1");
                }
            });
        }else{
            Debug.Log("reward not ready");
        }
    }

    //購入後のダイアログ表示
    public void showHintBuyDialog(int hintnum) {
        // Hints are added and saved before the dialog appears; unlike showHintGetDialog, the badge
        // text is not refreshed here.
        CommonData.saveData.numHint += hintnum;
        CommonData.Save();
		// The localized template receives hintnum as {0}, so hintnum 3 fills {0} with 3.
		string msg  = string.Format(LocalizationManager.Instance.GetText("hintbuy_dialog_text"),hintnum);
		string title = LocalizationManager.Instance.GetText("hintbuy_dialog_title");
        string btn = LocalizationManager.Instance.GetText("hintbuy_dialog_button_ok");

		StartCoroutine(showDialogTemplate( title, msg, btn ) );
		
    }
	
	//入手後のダイアログ生成
	public void showHintGetDialog(int hintnum){
		CommonData.saveData.numHint += hintnum;
        CommonData.Save();
		string msg  = string.Format(LocalizationManager.Instance.GetText("hintget_dialog_text"),hintnum);
		string title = LocalizationManager.Instance.GetText("hintget_dialog_title");
        string btn = LocalizationManager.Instance.GetText("hintget_dialog_button_ok");

		StartCoroutine(showDialogTemplate( title, msg, btn ) );

		//バターンの数をセットする
        if(hintBadge!=null){
            // The badge shows the new total, not the amount just added.
            hintBadge.GetComponent<TextMeshProUGUI>().SetText("{0}", CommonData.saveData.numHint);
        }
	}
	
    //広告削除のダイアログ表示
    public void showAdRemoveDialog(){
        // The ad-block flag takes precedence over the restore flag; with neither set, no dialog is
        // shown. Both cases share the same message and button text.
        string title;
        if(CommonData.isAdremove){
            title = LocalizationManager.Instance.GetText("adblkbuy_dialog_title");
        }else if(CommonData.isRestore){
            title = LocalizationManager.Instance.GetText("restore_dialog_title");
        }else{
            return;
        }
		string msg  = LocalizationManager.Instance.GetText("adblkbuy_dialog_text");
        string btn = LocalizationManager.Instance.GetText("adblkbuy_dialog_button_ok");
        
        StartCoroutine(showDialogTemplate( title, msg, btn ) );
    }
    
	//ダイアログ表示アニメーションの処理
	//暗くするアニメはこれだ
	public IEnumerator showDialogTemplate(string title, string msg, string btn) {
		//プレハブの生成
		hintDialog = Object.Instantiate(hintPrefab);
		//プレハブの親子関係を設定
		hintDialog.transform.SetParent(canvas.transform);
		//スケールが勝手に変わってしまうのを防ぐ
		hintDialog.transform.localScale = Vector3.one;
		//プレハブの座標を初期化
		hintDialog.transform.localPosition = new Vector3(0, 0, 0);

		//ボタン
		hintDialog.transform.Find("DialogOKButton").GetComponent<Button> ().onClick.AddListener (
            () => {
                // The close animation runs as a coroutine on this controller and acts on the
                // hintDialog field.
                StartCoroutine(removeHintDialog());
                 } );
        //タイトル
        hintDialog.transform.Find("DialogTitle").GetComponent< TextMeshProUGUI >().text = title;
		//メッセージ
        hintDialog.transform.Find("DialogComment").GetComponent<Text>().text = msg;
        //ボタン文言
        hintDialog.transform.Find("DialogOKButton").GetComponentInChildren<Text>().text = btn;


        //移動するアニメ
        hintDialog.SetActive (true);
		//初期値から上にずらす
		hintDialog.transform.localPosition = new Vector3 (0f, 1900f, -10f);
        // Starts 1900 units above center and eases down to 0 over 0.8 s; the tween runs on its own
        // while the shade loop below continues.
        hintDialog.transform.DOLocalMoveY (0, 0.8f).SetEase (Ease.InOutExpo);

		//暗くする
		//シェードを表示
		shade.SetActive (true);
		//ダイアログの色を取得
		UnityEngine.Color col = shade.GetComponent<Image> ().color;
		//初期値を決める
		shade.GetComponent<Image> ().color = new UnityEngine.Color (col.r, col.g, col.b, 0f);
		//色を変えていく変数
		float deg = 5f;
		// Shade alpha rises by 5 per step over 20 steps, from 5/255 to 100/255, about 0.39
		// opacity.
		float alpha = 0;
		//決められた数値の早さだけ色を変え続ける
		for (int i = 1; i <= 20; i++) {
			// Waits at least one frame each step, so the fade lasts roughly 20 frames.
			yield return new WaitForSeconds (0.001f);
			alpha = deg * i;
			shade.GetComponent<Image> ().color = new UnityEngine.Color (col.r, col.g, col.b, alpha / 255);
		}
		yield return null;
	}

	//ダイアログが消える時のアニメーション
	public IEnumerator removeHintDialog() {
	    // Slides the dialog 1900 units up from wherever it is over 0.5 s while the shade fades.
	    var loc = hintDialog.transform.localPosition;
		hintDialog.transform.DOLocalMoveY (loc.y+1900f, 0.5f).SetEase(Ease.OutQuint);
        //ダイアログの色を取得
		UnityEngine.Color col = shade.GetComponent<Image> ().color;
		//初期値を決める
		shade.GetComponent<Image> ().color = new UnityEngine.Color (col.r, col.g, col.b, col.a);

		//色を変えていく変数
		float deg = 5f;
		float alpha = 0;
		//決められた数値の早さだけ色を変え続ける
		for (int i = 1; i <= 20; i++) {
			yield return new WaitForSeconds (0.001f);
			alpha = deg * i;
			// Subtracts 5/255 per step from the starting alpha; from the 100/255 left by
			// showDialogTemplate it reaches 0 after 20 steps.
			shade.GetComponent<Image> ().color = new UnityEngine.Color (col.r, col.g, col.b, col.a-alpha / 255);
		}
		//シェードを消す
		shade.SetActive (false);
		// The shade is hidden and the dialog destroyed before the optional ad and scene reload.
		Destroy (hintDialog);

        //ゲームシーン終了処理
        var gameSceneController= GameObject.Find("GameSceneController")?.GetComponent<GameSceneController>();
        // When no GameSceneController object exists in the scene, the dialog simply closes with no
        // reload.
        if(gameSceneController!=null){

            if(!CommonData.saveData.adRemoved){
                // Ads are skipped for pack 0 stages 0 to 3. For example, pack 0 stage 2 goes
                // straight to the reload, while pack 1 stage 2 continues. The interstitial also
                // needs at least two minutes since CommonData.timeInterstitial and a loaded ad.
                if(CommonData.saveData.currentPack != 0 || CommonData.saveData.currentStage<0 || CommonData.saveData.currentStage>3){
                        //インタースティシャルが有効
                        if((System.DateTime.Now - CommonData.timeInterstitial).TotalMinutes >= 2){
                            //NextExitの広告を表示
                            if(AdManager.Instance.IsInterstitialAdLoaded(AdCategory.interstitialNext)){
                                //analytics
                                var stage = ConstantValue.PACKNAMES[CommonData.saveData.currentPack]+CommonData.saveData.currentStage;
                                //広告表示時Analytics送信
                                System.Action<AdCategory> clicked = null;
                                // The click handler is kept in a local so the show callback can
                                // detach it once the ad closes.
                                AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialNext).OnAdLeavingApplication += clicked = (AdCategory category) =>
                                {
                                    //Analytics送信
                                    Debug.Log("Interstitial clicked");
                                    AnalyticsParameter[] clickParam = new AnalyticsParameter[2];
                                    clickParam[0] = new AnalyticsParameter(ConstantValue.FBPARAM_DAY, string.Empty+CommonData.day);
                                    clickParam[1] = new AnalyticsParameter(ConstantValue.FBPARAM_STAGE, stage);
                                    AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_INST_CL, clickParam);
                            
                                };

                                //analytics
                                AnalyticsParameter[] param = new AnalyticsParameter[2];
                                param[0] = new AnalyticsParameter(ConstantValue.FBPARAM_DAY, string.Empty+CommonData.day);
                                param[1] = new AnalyticsParameter(ConstantValue.FBPARAM_STAGE, stage);
                                // The show event is logged before ShowInterstitial is called,
                                // whatever the display result turns out to be.
                                AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADSW_INST_CL, param);
                                //ステージ終了時広告
                                AdManager.Instance.ShowInterstitial(AdCategory.interstitialNext, (category, isShown) =>
                                {
                                    Debug.Log(" -4");
                                    //クリック時処理を外す
                                    AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialNext).OnAdLeavingApplication -= clicked;
                                    //広告タイミング初期化
                                    CommonData.timeInterstitial = System.DateTime.Now;
                                    // The scene reload happens only in the ad callback, after the
                                    // timer is reset.
                                    gameSceneController.loadGameScene();
                                });
                                // Ends here so the reload below is not also run; the callback
                                // reloads instead.
                                yield break;
                            }
                    }
                }
            }
            //広告無しはタイトルに戻る
            gameSceneController.loadGameScene();
        }
        yield return null;
	}
}
