/*
 * Stand-in for the AdMob ad SDK adapter (no network, no real ads): an ad loads at once when asked,
 * showing prints a line, an interstitial or rewarded video opens and closes on the next frame (a
 * rewarded video rewards just before it closes). Banner show, hide and position print a line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belravio;
using UnityEngine;

public class AdMobModule : IAdModule
{
    // The stand-in never fails to load and is never clicked, so two events are never raised.
#pragma warning disable 0067
    public event Action<AdCategory> AdLoaded;
    public event Action<AdCategory, string> AdFailedToLoad;
    public event Action<AdCategory> AdOpening;
    public event Action<AdCategory> AdClosed;
    public event Action<AdCategory> AdLeavingApplication;
    public event Action<AdCategory> AdRewarded;
#pragma warning restore 0067

    /// <summary> The helper of the last module made, destroyed when a new module starts. </summary>
    private static AdMobModuleRunner s_lastRunner;

    private AdMobModuleRunner _runner;

    private readonly Dictionary<AdCategory, AdType> _types = new Dictionary<AdCategory, AdType>();
    private readonly Dictionary<AdCategory, BannerAdPosition> _positions = new Dictionary<AdCategory, BannerAdPosition>();
    private readonly HashSet<AdCategory> _loaded = new HashSet<AdCategory>();

    public void Initialize(string appId)
    {
        if (s_lastRunner != null)
        {
            UnityEngine.Object.Destroy(s_lastRunner.gameObject);
        }

        s_lastRunner = null;
        _runner = GetRunner();
        Debug.Log("[AdMob stand-in] started, app id " + appId);
    }

    public void Load(AdCategory category, AdType adType, string adUnitId, BannerAdSize adSize)
    {
        _types[category] = adType;
        _loaded.Add(category);
        Debug.Log("[AdMob stand-in] loaded " + adType + " " + category + " (" + adUnitId + ")");
        if (AdLoaded != null)
        {
            AdLoaded(category);
        }
    }

    public bool IsLoaded(AdCategory category)
    {
        return _loaded.Contains(category);
    }

    public void Show(AdCategory category)
    {
        if (!_loaded.Contains(category) || !_types.TryGetValue(category, out AdType adType))
        {
            Debug.LogWarning("[AdMob stand-in] " + category + " is not loaded");
            return;
        }

        if (adType == AdType.Banner)
        {
            Debug.Log("[AdMob stand-in] banner " + category + " shown at " + GetPosition(category));
            return;
        }

        // 全画面広告は一度表示すると再ロードが必要
        _loaded.Remove(category);
        Debug.Log("[AdMob stand-in] " + adType + " " + category + " shown");
        if (AdOpening != null)
        {
            AdOpening(category);
        }

        GetRunner().StartCoroutine(CloseNextFrame(category, adType));
    }

    public void Hide(AdCategory category)
    {
        Debug.Log("[AdMob stand-in] banner " + category + " hidden");
    }

    public void SetBannerPosition(AdCategory category, BannerAdPosition position)
    {
        _positions[category] = position;
        Debug.Log("[AdMob stand-in] banner " + category + " position " + position);
    }

    private BannerAdPosition GetPosition(AdCategory category)
    {
        BannerAdPosition position;
        return _positions.TryGetValue(category, out position) ? position : BannerAdPosition.Bottom;
    }

    private IEnumerator CloseNextFrame(AdCategory category, AdType adType)
    {
        yield return null;

        if (adType == AdType.RewardedVideo)
        {
            Debug.Log("[AdMob stand-in] " + category + " rewarded");
            if (AdRewarded != null)
            {
                AdRewarded(category);
            }
        }

        Debug.Log("[AdMob stand-in] " + adType + " " + category + " closed");
        if (AdClosed != null)
        {
            AdClosed(category);
        }
    }

    /// <summary> The object that runs the close coroutines, made again if it was destroyed. </summary>
    private AdMobModuleRunner GetRunner()
    {
        if (_runner == null)
        {
            var go = new GameObject("AdMobModule");
            _runner = go.AddComponent<AdMobModuleRunner>();
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_lastRunner = _runner;
        }

        return _runner;
    }
}

/// <summary>
/// Helper object of the AdMob stand-in: it only runs the coroutines that close shown ads.
/// </summary>
public class AdMobModuleRunner : MonoBehaviour
{
}
