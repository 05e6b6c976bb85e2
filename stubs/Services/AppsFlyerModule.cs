/*
 * Stand-in for the AppsFlyer attribution SDK adapter (no network): it takes its keys and prints
 * that it started.
 */
using Belravio;
using UnityEngine;

public class AppsFlyerModule : ITrackingModule
{
    public string DevKey { get; private set; }

    public string IOSAppId { get; private set; }

    public void Initialize(string devKey, string iosAppId)
    {
        DevKey = devKey;
        IOSAppId = iosAppId;
        Debug.Log("[AppsFlyer stand-in] started, dev key " + devKey + ", iOS app id " + iosAppId);
    }
}
