/*
 * Ad manager: drives the ad module (the ad network SDK adapter) from the ad units of
 * AppConfig.AdMob.Current. Each unit's Category names an AdCategory; AutoLoad units load at start
 * and again after they close. It shows and hides banners, shows interstitials and rewarded videos
 * with a close callback, turns categories off and on, raises each category's listener events from
 * the module's events, and shows the resume interstitial when the app comes back from the
 * background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// 広告SDKアダプターのインターフェース。広告はカテゴリ単位で扱う。
    /// </summary>
    public interface IAdModule
    {
        event Action<AdCategory> AdLoaded;
        event Action<AdCategory, string> AdFailedToLoad;
        event Action<AdCategory> AdOpening;
        event Action<AdCategory> AdClosed;
        event Action<AdCategory> AdLeavingApplication;
        event Action<AdCategory> AdRewarded;

        void Initialize(string appId);

        /// <summary> 広告をロードする。完了はAdLoaded/AdFailedToLoadで通知 </summary>
        void Load(AdCategory category, AdType adType, string adUnitId, BannerAdSize adSize);

        bool IsLoaded(AdCategory category);

        /// <summary> 広告を表示する（全画面広告は閉じた時にAdClosed） </summary>
        void Show(AdCategory category);

        /// <summary> バナーを隠す </summary>
        void Hide(AdCategory category);

        void SetBannerPosition(AdCategory category, BannerAdPosition position);
    }

    /// <summary>
    /// 広告管理クラス
    /// </summary>
    public class AdManager : ManagerBase<AdManager>
    {
        private IAdModule _module;

        private readonly Dictionary<AdCategory, AppConfig.AdMobAdUnitConfig> _units =
            new Dictionary<AdCategory, AppConfig.AdMobAdUnitConfig>();

        /// <summary> カテゴリ毎のリスナー（全てVideoAdListener） </summary>
        private readonly Dictionary<AdCategory, VideoAdListener> _listeners =
            new Dictionary<AdCategory, VideoAdListener>();

        private readonly HashSet<AdCategory> _disabled = new HashSet<AdCategory>();
        private readonly HashSet<AdCategory> _loading = new HashSet<AdCategory>();

        /// <summary> 表示を要求されているバナー </summary>
        private readonly HashSet<AdCategory> _bannerRequested = new HashSet<AdCategory>();

        /// <summary> 表示中の全画面広告と閉じた時の通知先 </summary>
        private readonly Dictionary<AdCategory, Action<AdCategory, bool, bool>> _showing =
            new Dictionary<AdCategory, Action<AdCategory, bool, bool>>();

        private readonly HashSet<AdCategory> _rewarded = new HashSet<AdCategory>();

        /// <summary> 最後に巻き戻し広告を表示した時刻（realtimeSinceStartup） </summary>
        private float? _lastResumeAdTime;

        private bool _resumeAdPending;

        public static void Initialize<TModule>() where TModule : IAdModule, new()
        {
            AdManager manager = CreateInstance();
            manager.Setup(new TModule());
        }

        private void Setup(IAdModule module)
        {
            _module = module;

            AppConfig config = AppConfig.Instance;
            AppConfig.AdMobConfigPlatform platform = null;
            if (config == null || config.AdMob == null || (platform = config.AdMob.Current) == null)
            {
                Debug.LogError("AdManager: no AdMob settings in AppConfig");
            }
            else if (platform.AdUnitList != null)
            {
                foreach (AppConfig.AdMobAdUnitConfig unit in platform.AdUnitList)
                {
                    if (unit == null)
                    {
                        continue;
                    }

                    if (!Enum.TryParse(unit.Category, false, out AdCategory category) ||
                        !Enum.IsDefined(typeof(AdCategory), category))
                    {
                        Debug.LogWarning("AdManager: unknown ad category '" + unit.Category + "'");
                        continue;
                    }

                    _units[category] = unit;
                }
            }

            _module.AdLoaded += HandleAdLoaded;
            _module.AdFailedToLoad += HandleAdFailedToLoad;
            _module.AdOpening += HandleAdOpening;
            _module.AdClosed += HandleAdClosed;
            _module.AdLeavingApplication += HandleAdLeavingApplication;
            _module.AdRewarded += HandleAdRewarded;

            _module.Initialize(platform != null ? platform.AppId : null);

            foreach (var pair in _units)
            {
                if (pair.Value.AutoLoad)
                {
                    LoadAd(pair.Key);
                }
            }
        }

        protected override void Release()
        {
            if (_module != null)
            {
                _module.AdLoaded -= HandleAdLoaded;
                _module.AdFailedToLoad -= HandleAdFailedToLoad;
                _module.AdOpening -= HandleAdOpening;
                _module.AdClosed -= HandleAdClosed;
                _module.AdLeavingApplication -= HandleAdLeavingApplication;
                _module.AdRewarded -= HandleAdRewarded;
                _module = null;
            }

            _showing.Clear();
            _resumeAdPending = false;
        }

        //---------------- listeners

        public AdListener GetBannerAdListener(AdCategory category)
        {
            return GetListener(category);
        }

        public AdListener GetInterstitialAdListener(AdCategory category)
        {
            return GetListener(category);
        }

        public VideoAdListener GetRewardBasedVideoAdListener(AdCategory category)
        {
            return GetListener(category);
        }

        private VideoAdListener GetListener(AdCategory category)
        {
            if (!_listeners.TryGetValue(category, out VideoAdListener listener))
            {
                listener = new VideoAdListener();
                _listeners[category] = listener;
            }

            return listener;
        }

        //---------------- banner

        public void SetBannerAdPosition(AdCategory category, BannerAdPosition position)
        {
            if (_module == null || !HasUnit(category))
            {
                return;
            }

            _module.SetBannerPosition(category, position);
        }

        public void ShowBannerAd(AdCategory category)
        {
            if (_module == null || !HasUnit(category))
            {
                return;
            }

            _bannerRequested.Add(category);
            if (_disabled.Contains(category))
            {
                // 無効なカテゴリは表示しない
                return;
            }

            if (_module.IsLoaded(category))
            {
                _module.Show(category);
            }
            else
            {
                // ロード完了時に表示される
                LoadAd(category);
            }
        }

        public void HideBannerAd(AdCategory category)
        {
            _bannerRequested.Remove(category);
            if (_module == null || !HasUnit(category))
            {
                return;
            }

            _module.Hide(category);
        }

        //---------------- interstitial

        public bool IsInterstitialAdLoaded(AdCategory category)
        {
            return _module != null && HasUnit(category) && _module.IsLoaded(category);
        }

        /// <summary>
        /// インタースティシャルを表示する。閉じた時に(category, 表示したか)を通知。
        /// 無効・未ロードの時はすぐに(category, false)を通知。
        /// </summary>
        public void ShowInterstitial(AdCategory category, Action<AdCategory, bool> onClosed)
        {
            Action<AdCategory, bool, bool> closed = null;
            if (onClosed != null)
            {
                closed = (c, isShown, isRewarded) => onClosed(c, isShown);
            }

            ShowFullScreenAd(category, closed);
        }

        //---------------- rewarded video

        public bool IsRewardBasedVideoAdLoaded(AdCategory category)
        {
            return _module != null && HasUnit(category) && _module.IsLoaded(category);
        }

        /// <summary>
        /// リワード動画を表示する。閉じた時に(category, 表示したか, 報酬を得たか)を通知。
        /// </summary>
        public void ShowRewardBasedVideoAd(AdCategory category, Action<AdCategory, bool, bool> onClosed)
        {
            ShowFullScreenAd(category, onClosed);
        }

        private void ShowFullScreenAd(AdCategory category, Action<AdCategory, bool, bool> onClosed)
        {
            bool ready = _module != null && HasUnit(category) && _module.IsLoaded(category);
            if (!ready || _disabled.Contains(category) || _showing.ContainsKey(category))
            {
                // 未ロードなら次回のためにロードしておく
                if (!ready && _module != null && _units.TryGetValue(category, out var unit) && unit.AutoLoad)
                {
                    LoadAd(category);
                }

                if (onClosed != null)
                {
                    onClosed(category, false, false);
                }

                return;
            }

            _showing[category] = onClosed;
            _rewarded.Remove(category);
            _module.Show(category);
        }

        //---------------- enable / disable

        public void DisableAds(AdCategory[] categories)
        {
            if (categories == null)
            {
                return;
            }

            foreach (AdCategory category in categories)
            {
                _disabled.Add(category);
                if (_module != null && HasUnit(category) && _units[category].AdType == AdType.Banner &&
                    _bannerRequested.Contains(category))
                {
                    _module.Hide(category);
                }
            }
        }

        public void EnableAds(AdCategory[] categories)
        {
            if (categories == null)
            {
                return;
            }

            foreach (AdCategory category in categories)
            {
                if (!_disabled.Remove(category))
                {
                    continue;
                }

                // 無効中に表示を要求されていたバナーを表示する
                if (_bannerRequested.Contains(category))
                {
                    ShowBannerAd(category);
                }
            }
        }

        //---------------- resume interstitial

        /// <summary>
        /// Unity message: when the app comes back (paused == false) the resume interstitial is
        /// shown if the settings allow it.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                return;
            }

            AppConfig config = AppConfig.Instance;
            if (config == null || config.AdManager == null || config.AdManager.InterstitialAdOnResume == null)
            {
                return;
            }

            AppConfig.InterstitialAdOnResumeConfig resume = config.AdManager.InterstitialAdOnResume;
            if (!resume.Enable || !Enum.TryParse(resume.Category, false, out AdCategory category))
            {
                return;
            }

            if (_module == null || !HasUnit(category) || _disabled.Contains(category) ||
                _resumeAdPending || _showing.Count > 0)
            {
                return;
            }

            if (_lastResumeAdTime.HasValue &&
                Time.realtimeSinceStartup - _lastResumeAdTime.Value < resume.MinIntervalTimeSec)
            {
                return;
            }

            StartCoroutine(ShowResumeInterstitial(category, resume.LoadingTimeSec));
        }

        private IEnumerator ShowResumeInterstitial(AdCategory category, float loadingTimeSec)
        {
            _resumeAdPending = true;
            if (!_module.IsLoaded(category))
            {
                LoadAd(category);
            }

            // ロード完了までLoadingTimeSecだけ待つ
            float start = Time.realtimeSinceStartup;
            while (_module != null && !_module.IsLoaded(category) && _loading.Contains(category) &&
                   Time.realtimeSinceStartup - start < loadingTimeSec)
            {
                yield return null;
            }

            _resumeAdPending = false;

            if (_module == null || _disabled.Contains(category) || !_module.IsLoaded(category))
            {
                Debug.Log("AdManager: resume interstitial not ready");
                yield break;
            }

            _lastResumeAdTime = Time.realtimeSinceStartup;
            ShowInterstitial(category, null);
        }

        //---------------- module events

        private void HandleAdLoaded(AdCategory category)
        {
            _loading.Remove(category);
            Raise(() => GetListener(category).InvokeAdLoaded(category));

            if (_module != null && HasUnit(category) && _units[category].AdType == AdType.Banner &&
                _bannerRequested.Contains(category) && !_disabled.Contains(category))
            {
                _module.Show(category);
            }
        }

        private void HandleAdFailedToLoad(AdCategory category, string message)
        {
            _loading.Remove(category);
            Debug.LogWarning("AdManager: " + category + " failed to load: " + message);
            Raise(() => GetListener(category).InvokeAdFailedToLoad(category, message));
        }

        private void HandleAdOpening(AdCategory category)
        {
            Raise(() => GetListener(category).InvokeAdOpening(category));
        }

        private void HandleAdClosed(AdCategory category)
        {
            Raise(() => GetListener(category).InvokeAdClosed(category));

            bool wasShowing = _showing.TryGetValue(category, out Action<AdCategory, bool, bool> onClosed);
            _showing.Remove(category);
            bool rewarded = _rewarded.Remove(category);

            if (_module != null && HasUnit(category) && _units[category].AutoLoad &&
                _units[category].AdType != AdType.Banner)
            {
                LoadAd(category);
            }

            if (wasShowing && onClosed != null)
            {
                Raise(() => onClosed(category, true, rewarded));
            }
        }

        private void HandleAdLeavingApplication(AdCategory category)
        {
            Raise(() => GetListener(category).InvokeAdLeavingApplication(category));
        }

        private void HandleAdRewarded(AdCategory category)
        {
            _rewarded.Add(category);
            Raise(() => GetListener(category).InvokeAdRewarded(category));
        }

        //---------------- helpers

        private bool HasUnit(AdCategory category)
        {
            if (_units.ContainsKey(category))
            {
                return true;
            }

            Debug.LogWarning("AdManager: no ad unit for " + category);
            return false;
        }

        private void LoadAd(AdCategory category)
        {
            if (_module == null || !_units.TryGetValue(category, out AppConfig.AdMobAdUnitConfig unit) ||
                _loading.Contains(category))
            {
                return;
            }

            _loading.Add(category);
            _module.Load(category, unit.AdType, unit.AdUnitId, unit.AdSize);
        }

        /// <summary> 通知先の例外で広告の処理が止まらないようにする </summary>
        private static void Raise(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
