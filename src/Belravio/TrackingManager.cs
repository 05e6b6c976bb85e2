/*
 * Attribution manager: starts the tracking module (the attribution SDK adapter) with the developer
 * key and iOS app id of AppConfig.AppsFlyer.
 */
using System;
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// トラッキングSDKアダプターのインターフェース
    /// </summary>
    public interface ITrackingModule
    {
        /// <summary>
        /// Either argument may be null when AppConfig lacks the AppsFlyer block; the module is
        /// still called.
        /// </summary>
        void Initialize(string devKey, string iosAppId);
    }

    /// <summary>
    /// トラッキング管理クラス
    /// </summary>
    public class TrackingManager : ManagerBase<TrackingManager>
    {
        private ITrackingModule _module;

        public static void Initialize<TModule>() where TModule : ITrackingModule, new()
        {
            TrackingManager manager = CreateInstance();
            // CreateInstance has already released and destroyed any earlier TrackingManager, so
            // this module replaces the old one.
            manager._module = new TModule();

            AppConfig config = AppConfig.Instance;
            string devKey = null;
            string iosAppId = null;
            // When AppConfig or its AppsFlyer block is missing, an error is logged and both values
            // stay null instead of stopping startup.
            if (config != null && config.AppsFlyer != null)
            {
                devKey = config.AppsFlyer.DevKey;
                iosAppId = config.AppsFlyer.IOSAppID;
            }
            else
            {
                Debug.LogError("TrackingManager: no AppsFlyer settings in AppConfig");
            }

            // An exception from the module is logged. The manager stays the Instance with this
            // module set.
            try
            {
                manager._module.Initialize(devKey, iosAppId);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected override void Release()
        {
            // Releasing only drops the module reference, since this manager subscribes to no
            // module events.
            _module = null;
        }
    }
}
