/*
 * Holds the app's service settings as one asset loaded from Resources: ad display rules, keys for
 * the attribution, push and ad network SDKs, and the in-app product list. Each section is a
 * serializable nested class, so Unity shows and saves it in the Inspector. Code reads the settings
 * through the static Instance, which loads the asset on first access and keeps it for later calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Belravio
{
    /// <summary>
    /// アプリの各種設定を保持するScriptableObject。初回はResources/AppConfig以下に作成される。
    /// </summary>
    public class AppConfig : ScriptableObject
    {
        /// <summary>
        /// Ad manager behaviour: the rules for the resume interstitial and whether music is muted
        /// while a full-screen ad is shown.
        /// </summary>
        public AdManagerConfig AdManager;

        [System.Serializable]
        public class AdManagerConfig
        {
            /// <summary> 巻き戻し広告設定 </summary>
            public InterstitialAdOnResumeConfig InterstitialAdOnResume;

            /// <summary> インタースティシャル等の広告が表示されている間BGMをミュートにする設定 </summary>
            public bool AudioMute = true;
        }

        [System.Serializable]
        public class InterstitialAdOnResumeConfig
        {
            public bool Enable;

            /// <summary> 巻き戻し広告表示対象カテゴリ名 </summary>
            public string Category;

            /// <summary> 次回表示までの最低表示間隔 </summary>
            public float MinIntervalTimeSec = 30.0f;

            /// <summary> ロード完了まで待てる最大時間 </summary>
            public float LoadingTimeSec = 0.7f;
        }

        /// <summary>
        /// Attribution SDK settings: a developer key and the iOS app id, both entered in the asset.
        /// </summary>
        public AppsFlyerConfig AppsFlyer;

        [System.Serializable]
        public class AppsFlyerConfig
        {
            public string DevKey;
            public string IOSAppID;
        }

        /// <summary>
        /// Push-notification app ids, kept separately for iOS and Android; the Android block also
        /// holds a project number.
        /// </summary>
        public OneSignalConfig OneSignal;

        [System.Serializable]
        public class OneSignalConfig
        {
            public OneSignalConfigiOS IOS;
            public OneSignalConfigAndroid Android;
        }

        [System.Serializable]
        public class OneSignalConfigiOS
        {
            public string AppID;
        }

        [System.Serializable]
        public class OneSignalConfigAndroid
        {
            public string AppID;
            public string GoogleProjectNumber;
        }

        public AdMobConfig AdMob;

        [System.Serializable]
        public class AdMobConfig
        {
            public AdMobConfigPlatform IOS;

            public AdMobConfigPlatform Android;

            /// <summary>
            /// The platform is not checked here, so the IOS block is never read through Current.
            /// </summary>
            public AdMobConfigPlatform Current
            {
                get
                {
                    // 常にAndroidの設定を利用する
                    return Android;
                }
            }

            /// <summary> AdMobアダプター用ModuleClass名一覧 </summary>
            [HideInInspector] public List<string> AdMobModuleClassNameList = null;
        }

        /// <summary>
        /// Per-platform app id and ad unit list. Each unit is tied to an ad category by its
        /// Category string.
        /// </summary>
        [System.Serializable]
        public class AdMobConfigPlatform
        {
            public string AppId;
            public List<AdMobAdUnitConfig> AdUnitList;
        }

        [System.Serializable]
        public class AdMobAdUnitConfig
        {
            /// <summary> 広告カテゴリ </summary>
            public string Category;

            public string AdUnitId;

            /// <summary> 広告タイプ（バナー/インタースティシャル/RewardedVideo） </summary>
            public AdType AdType;

            /// <summary> 表示サイズ(バナー自由変更,インタースティシャル固定をAdmopから取得) </summary>
            public BannerAdSize AdSize;

            /// <summary> 自動的にロードするかどうか </summary>
            public bool AutoLoad = true;
        }

        /// <summary>
        /// Mediation network settings: one SDK key, plus per-platform lists of placement ids for
        /// the other network.
        /// </summary>
        public AdMobAppLovinConfig AdMobAppLovin;
        [System.Serializable]
        public class AdMobAppLovinConfig
        {
            public string SdkKey = "YOUR_APPLOVIN_SDK_KEY";
        }

        public AdMobVungleConfig AdMobVungle;
        [System.Serializable]
        public class AdMobVungleConfig
        {
            public AdMobVungleConfigPlatform IOS;
            public AdMobVungleConfigPlatform Android;
        }
        [System.Serializable]
        public class AdMobVungleConfigPlatform
        {
            public List<string> PlacementID;
        }

        /// <summary>
        /// Products sold through Unity IAP, each mapping a Name to a store ProductId and product
        /// type. CallbackClassName is hidden from the Inspector and kept as a plain string.
        /// </summary>
        public UnityIAPConfig UnityIAP;

        [System.Serializable]
        public class UnityIAPConfig
        {
            public List<IAPProductConfig> Products;

            [HideInInspector] public string CallbackClassName;
        }

        [System.Serializable]
        public class IAPProductConfig
        {
            public string Name;
            public string ProductId;
            public IAPProductType ProductType;
        }

        private static AppConfig _instance;

        public static AppConfig Instance
        {
            get
            {
                // Resources.Load returns null if no AppConfig asset exists in a Resources folder;
                // the null check then retries the load on the next access.
                if (_instance == null)
                {
                    _instance = Resources.Load<AppConfig>("AppConfig");
                }

                return _instance;
            }
        }
    }
}
