/*
 * Turns taps and button presses on the play screen into calls on the GameSceneController, and adds
 * analytics events and ad handling around those calls. Start records the start time, starts stage
 * loading and button colouring, logs the stage being played, and shows or hides the bottom banner.
 * Update raycasts a held touch to find a panel and passes it to reversePanels. reversePanels,
 * undo, reStart and hint each check the static touch flags first, then set operationStatus before
 * starting the controller's coroutine. pushNext chooses between a pending dialog, a timed
 * interstitial and loading the next scene directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belravio;
using TMPro;
using UnityEngine;

public class GameSceneControllerWrapper : MonoBehaviour
{
    /// <summary>
    /// Scene references set in the Inspector. Every action forwards to gameSceneController, while
    /// shopController handles the hint shop and the hint-ad dialogs.
    /// </summary>
    [SerializeField] private GameSceneController gameSceneController;
    [SerializeField] private ShopController shopController;

    /// <summary>
    /// Kinds of player operation. The value is kept as an int in operationStatus and is set just
    /// before the matching controller coroutine starts.
    /// </summary>
    public enum OPERATION_STATUS
    {
        OPENING,
        TOUCH,
        HINT_1,
        HINT_2,
        UNDO,
        RESET,
    }

    public static int operationStatus;
    /// <summary>
    /// Input gates shared through statics: the panel, back, undo, restart and hint handlers all do
    /// nothing while either flag is false, while changeColor checks navigating instead.
    /// </summary>
    public static bool canTouchPanel;
    public static bool canTouchPanelLarge = true;
    public static bool navigating;
    public static DateTime startTime;
    private Action<AdCategory> bannerClicked;

    // Start is called before the first frame update
    private IEnumerator Start()
    {
        // Each started coroutine runs to its first yield before the next line, so prePlay runs
        // after whatever loadStageData and setButtonColor do synchronously.
        startTime = DateTime.Now;
        operationStatus = (int)OPERATION_STATUS.OPENING;
        StartCoroutine(gameSceneController.loadStageData());
        StartCoroutine(gameSceneController.setButtonColor());
        gameSceneController.prePlay();

        //ログ
        var param = new[]
        {
            new AnalyticsParameter(ConstantValue.FBPARAM_DAY,
                String.Empty + CommonData.day),
            new AnalyticsParameter(ConstantValue.FBPARAM_STAGE,
                ConstantValue.PACKNAMES[CommonData.saveData.currentPack] + CommonData.saveData.currentStage),
        };
        // The stage is logged as the pack's name with the stage number appended, e.g. stage 4 of a
        // pack logs that pack's name followed by 4.
        AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_PLAYSTAGE, param);

        // バナー
        if (CommonData.saveData.adRemoved == false)
        {
            // No banner appears on stages 0 and 1 of pack 0. Stage 2 of pack 0 and every stage of
            // other packs show it at the bottom.
            if (CommonData.saveData.currentPack == 0 &&
                (CommonData.saveData.currentStage == 0 || CommonData.saveData.currentStage == 1))
            {
                AdManager.Instance.HideBannerAd(AdCategory.banner);
            }
            else
            {
                AdManager.Instance.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Bottom);
                // When the banner takes the player out of the app, an ad-click event is logged
                // with the day. The handler reuses the captured param variable.
                AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication +=
                    bannerClicked = (x) =>
                    {
                        param = new[]
                        {
                            new AnalyticsParameter(ConstantValue.FBPARAM_DAY,
                                String.Empty + CommonData.day)
                        };
                        AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_BN, param);
                    };
                AdManager.Instance.ShowBannerAd(AdCategory.banner);
            }
        }
        else
        {
            AdManager.Instance.HideBannerAd(AdCategory.banner);
        }

        // Yields once so Start runs as a coroutine; everything above happens in the first frame.
        yield return null;
    }

    private void OnDestroy()
    {
        AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication -= bannerClicked;
    }

    // Update is called once per frame
    void Update()
    {
        // GetMouseButton is true on every frame the button or touch is held, not only the first,
        // so a panel is handled on each held frame that canTouchPanel allows.
        if (Input.GetMouseButton(0) == false || !canTouchPanel)
        {
            return;
        }

        //マウス位置を取得
        var ray = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        //ClickしたObjectを取得
        var rayHit = Physics.RaycastAll(ray, Vector3.forward);
        var hit = false;
        foreach (var t in rayHit)
        {
            // Only the first hit is used, and the collider's parent object is treated as the
            // touched panel.
            reversePanels(t.transform.parent.gameObject);
            hit = true;
            break;
        }

        //ヒットなしの時は若干ずらして再Ray
        if (!hit)
        {
            // A miss is retried with the point moved 2 units up-right, then, if that hits nothing,
            // 2 units down-left: a tap at (10, 10) is tried at (12, 12) and then at (8, 8).
            var pos = new Vector3(ray.x + 2.0f, ray.y + 2.0f, ray.z);
            rayHit = Physics.RaycastAll(pos, Vector3.forward);
            foreach (var t in rayHit)
            {
                reversePanels(t.transform.parent.gameObject);
                break;
            }

            if (rayHit.Length == 0)
            {
                var pos2 = new Vector3(ray.x - 2.0f, ray.y - 2.0f, ray.z);
                rayHit = Physics.RaycastAll(pos2, Vector3.forward);
                foreach (var t in rayHit)
                {
                    reversePanels(t.transform.parent.gameObject);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// An open hint-ad dialog takes priority, then an open review dialog. Otherwise the next scene
    /// loads, preceded by an interstitial when ads are on.
    /// </summary>
    public void pushNext()
    {
        if (GameSceneController.showHintdialog)
        {
            //ヒント広告Dialog表示中の時は広告見せる
            shopController.showHintGetDialog(1);
        }
        else if (GameSceneController.showReviewdialog)
        {
            //レビューdig表示中の時はそれを消す
            StartCoroutine(gameSceneController.showReviewDialog());
        }
        else
        {
            if (CommonData.saveData.adRemoved)
            {
                //広告オフならそのまま
                gameSceneController.loadGameScene();
            }
            else
            {
                //広告ON
                TimeSpan ts = DateTime.Now - CommonData.timeInterstitial;
                // An interstitial shows only when one is loaded and at least 2 minutes have passed
                // since the last one closed: if it closed 90 seconds ago, TotalMinutes is 1.5 and
                // the scene loads at once.
                if (ts.TotalMinutes >= 2 &&
                    AdManager.Instance.IsInterstitialAdLoaded(AdCategory.interstitialNext))
                {
                    // Stages 0 to 3 of pack 0 never get this interstitial; stage 4 of pack 0, or
                    // any stage in another pack, does.
                    if (CommonData.saveData.currentPack != 0 ||
                        CommonData.saveData.currentStage < 0 || CommonData.saveData.currentStage > 3)
                    {
                        var stage = ConstantValue.PACKNAMES[CommonData.saveData.currentPack] +
                                    CommonData.saveData.currentStage;
                        // Logs an ad-click event for this stage if the interstitial takes the
                        // player out of the app; the close callback takes the handler off again.
                        Action<AdCategory> clicked = null;
                        AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialNext)
                            .OnAdLeavingApplication += clicked =
                            (x) =>
                            {
                                var clickParam =
                                    new[]
                                    {
                                        new AnalyticsParameter(
                                            ConstantValue.FBPARAM_DAY,
                                            String.Empty + CommonData.day),
                                        new AnalyticsParameter(
                                            ConstantValue.FBPARAM_STAGE, stage),
                                    };
                                AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_INST_CL,
                                    clickParam);
                            };
                        var param =
                            new[]
                            {
                                new AnalyticsParameter(ConstantValue.FBPARAM_DAY,
                                    String.Empty + CommonData.day),
                                new AnalyticsParameter(ConstantValue.FBPARAM_STAGE,
                                    stage),
                            };
                        AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADSW_INST_CL, param);
                        // Scene loading waits for the close callback, so the return below stops
                        // the scene from also loading straight away. Resetting the timer on close
                        // starts the next 2-minute wait.
                        AdManager.Instance.ShowInterstitial(AdCategory.interstitialNext,
                            (category, isShown) =>
                            {
                                AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialNext)
                                    .OnAdLeavingApplication -= clicked;
                                // Interstitialを閉じたらタイマーを更新
                                CommonData.timeInterstitial = DateTime.Now;
                                gameSceneController.loadGameScene();
                            });
                        return;
                    }
                }

                // Reached when ads are on but no interstitial is due, loaded or allowed for this
                // stage.
                gameSceneController.loadGameScene();
            }
        }
    }

    void closeInterstitial(AdCategory category, bool isShown)
    {
        StartCoroutine(Start());
    }

    public void pushBack()
    {
        if (!canTouchPanel || !canTouchPanelLarge)
        {
            return;
        }

        gameSceneController.backToStage();
    }

    public void reversePanels(GameObject touchedPanel)
    {
        if (!canTouchPanel)
        {
            return;
        }

        if (!canTouchPanelLarge)
        {
            return;
        }

        // Records TOUCH before starting the flip coroutine, so operationStatus always names the
        // latest kind of action.
        operationStatus = (int)OPERATION_STATUS.TOUCH;
        StartCoroutine(gameSceneController.reversePanels(touchedPanel));
    }

    /// <summary>
    /// Colour selection is blocked only by navigating, not by the touch flags.
    /// </summary>
    public void changeColor(int idx)
    {
        if (navigating)
        {
            return;
        }

        gameSceneController.setColor(idx);
    }

    public void undo()
    {
        if (!canTouchPanel || !canTouchPanelLarge)
        {
            return;
        }

        operationStatus = (int)OPERATION_STATUS.UNDO;
        StartCoroutine(gameSceneController.undo());
    }

    public void reStart()
    {
        if (!canTouchPanel || !canTouchPanelLarge)
        {
            return;
        }

        operationStatus = (int)OPERATION_STATUS.RESET;
        StartCoroutine(gameSceneController.reStart());
    }

    public void hint()
    {
        if (!canTouchPanel || !canTouchPanelLarge)
        {
            return;
        }

        // A hint is used only when at least one is held; with none left, the shop opens instead.
        if (CommonData.saveData.numHint > 0)
        {
            StartCoroutine(gameSceneController.hint());
            CommonData.saveData.numHint--;
            int hintNum = CommonData.saveData.numHint;
            // The label caps at 99: 101 hints become 100 after use and show "99+", while 100 hints
            // become 99 and show "99".
            if (hintNum > 99)
            {
                gameSceneController.hintLabel.GetComponent<TextMeshProUGUI>().SetText("{0}+", 99);
            }
            else
            {
                gameSceneController.hintLabel.GetComponent<TextMeshProUGUI>().SetText("{0}", hintNum);
            }

            // Logs the hint use with the day and the stage name.
            var param = new[]
            {
                new AnalyticsParameter(ConstantValue.FBPARAM_DAY,
                    String.Empty + CommonData.day),
                new AnalyticsParameter(ConstantValue.FBPARAM_STAGE,
                    ConstantValue.PACKNAMES[CommonData.saveData.currentPack] + CommonData.saveData.currentStage),
            };
            AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_USEHINT, param);
        }
        else
        {
            shopController.openShop();
        }
    }

    /// <summary>
    /// Buttons on the review dialog start the controller's review or close coroutines without
    /// checking the touch flags.
    /// </summary>
    public void pushReview()
    {
        StartCoroutine(gameSceneController.doReview());
    }

    public void pushCloseReviewDialog()
    {
        StartCoroutine(gameSceneController.removeReiewDialog());
    }
}
