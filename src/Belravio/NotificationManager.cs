/*
 * Push-notification manager: starts the notification module (the push SDK adapter) with the app id
 * of AppConfig.OneSignal. The platform is always Android here, so the Android block is used.
 */
using System;
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// プッシュ通知SDKアダプターのインターフェース
    /// </summary>
    public interface INotificationModule
    {
        void Initialize(string appId);
    }

    /// <summary>
    /// プッシュ通知管理クラス
    /// </summary>
    public class NotificationManager : ManagerBase<NotificationManager>
    {
        private INotificationModule _module;

        public static void Initialize<TModule>() where TModule : INotificationModule, new()
        {
            NotificationManager manager = CreateInstance();
            manager._module = new TModule();

            AppConfig config = AppConfig.Instance;
            string appId = null;
            if (config != null && config.OneSignal != null && config.OneSignal.Android != null)
            {
                appId = config.OneSignal.Android.AppID;
            }
            else
            {
                Debug.LogError("NotificationManager: no OneSignal settings in AppConfig");
            }

            try
            {
                manager._module.Initialize(appId);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected override void Release()
        {
            _module = null;
        }
    }
}
