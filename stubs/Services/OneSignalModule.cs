/*
 * Stand-in for the OneSignal push SDK adapter (no network): it takes its app id and prints that it
 * started.
 */
using Belravio;
using UnityEngine;

public class OneSignalModule : INotificationModule
{
    public string AppId { get; private set; }

    public void Initialize(string appId)
    {
        AppId = appId;
        Debug.Log("[OneSignal stand-in] started, app id " + appId);
    }
}
