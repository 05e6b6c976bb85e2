/*
 * Analytics manager: hands each event, with its named parameters, to the analytics module (the
 * analytics SDK adapter). A parameter holds a string or an int value.
 */
using System;
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// 解析SDKアダプターのインターフェース
    /// </summary>
    public interface IAnalyticsModule
    {
        void Initialize();

        void LogEvent(string name, AnalyticsParameter[] parameters);
    }

    /// <summary>
    /// イベントのパラメータ（文字列または整数）
    /// </summary>
    public class AnalyticsParameter
    {
        public string Name { get; private set; }

        /// <summary> string または int </summary>
        public object Value { get; private set; }

        public AnalyticsParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public AnalyticsParameter(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }

    /// <summary>
    /// 解析管理クラス
    /// </summary>
    public class AnalyticsManager : ManagerBase<AnalyticsManager>
    {
        private IAnalyticsModule _module;

        public static void Initialize<TModule>() where TModule : IAnalyticsModule, new()
        {
            AnalyticsManager manager = CreateInstance();
            manager._module = new TModule();
            try
            {
                manager._module.Initialize();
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

        /// <summary> イベントを送信する </summary>
        public void LogEvent(string name, params AnalyticsParameter[] parameters)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("AnalyticsManager: event without a name");
                return;
            }

            if (_module == null)
            {
                return;
            }

            try
            {
                _module.LogEvent(name, parameters ?? Array.Empty<AnalyticsParameter>());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
