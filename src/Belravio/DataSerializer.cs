/*
 * Keyed save storage: one JSON file per key under Application.persistentDataPath, written with
 * Newtonsoft.Json (which round-trips the save data's multi-dimensional arrays and DateTime).
 * SetData stages a value; Apply writes everything staged. GetData returns the staged value if one
 * is waiting, else reads the key's file, or null when nothing is stored. Reading does not run the
 * class's constructor (as .NET's binary serializer of [Serializable] classes does not): a field
 * missing from the file stays at its default (CommonData expects a null firstInstallVersion from
 * older saves), and the constructor's side effects (SaveData resets CommonData.day) do not run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// データの保存/読み込み
    /// </summary>
    public static class DataSerializer
    {
        private const string Extension = ".json";

        /// <summary> 書き込み待ちのデータ </summary>
        private static readonly Dictionary<string, object> _staged = new Dictionary<string, object>();

        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            TypeNameHandling = TypeNameHandling.None,
            ContractResolver = new NoConstructorResolver(),
        };

        /// <summary> Makes read objects without running their constructors (no side effects, no defaults) </summary>
        private class NoConstructorResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.IsClass && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }

                return contract;
            }
        }

        /// <summary> 保存済み（または書き込み待ち）のデータを取得する。無ければnull </summary>
        public static T GetData<T>(string key) where T : class
        {
            if (_staged.TryGetValue(key, out object staged))
            {
                return staged as T;
            }

            string path = GetPath(key);
            if (!File.Exists(path))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8), _settings);
        }

        /// <summary> データを書き込み待ちにする。applyImmediatelyなら即書き込む </summary>
        public static void SetData<T>(string key, T data, bool applyImmediately)
        {
            _staged[key] = data;
            if (applyImmediately)
            {
                Apply(null);
            }
        }

        /// <summary> 書き込み待ちのデータを全て書き込み、成否をcallbackに渡す </summary>
        public static void Apply(Action<bool> callback)
        {
            bool success = true;
            foreach (var pair in _staged)
            {
                try
                {
                    File.WriteAllText(GetPath(pair.Key), JsonConvert.SerializeObject(pair.Value, _settings), new UTF8Encoding(false));
                }
                catch (IOException e)
                {
                    success = false;
                    Debug.LogException(e);
                }
            }

            _staged.Clear();
            if (callback != null)
            {
                callback(success);
            }
        }

        private static string GetPath(string key)
        {
            return Path.Combine(Application.persistentDataPath, key + Extension);
        }
    }
}
