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

        private static readonly object _lock = new object();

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
            lock (_lock)
            {
                if (_staged.TryGetValue(key, out object staged))
                {
                    return staged as T;
                }
            }

            string path = GetPath(key);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                string json = File.ReadAllText(path, Encoding.UTF8);
                return JsonConvert.DeserializeObject<T>(json, _settings);
            }
            catch (Exception e)
            {
                Debug.LogError("DataSerializer: could not read " + path);
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary> データを書き込み待ちにする。applyImmediatelyなら即書き込む </summary>
        public static void SetData<T>(string key, T data, bool applyImmediately)
        {
            lock (_lock)
            {
                _staged[key] = data;
            }

            if (applyImmediately)
            {
                Apply(null);
            }
        }

        /// <summary> 書き込み待ちのデータを全て書き込み、成否をcallbackに渡す </summary>
        public static void Apply(Action<bool> callback)
        {
            bool success = true;
            lock (_lock)
            {
                var written = new List<string>();
                foreach (var pair in _staged)
                {
                    try
                    {
                        Write(pair.Key, pair.Value);
                        written.Add(pair.Key);
                    }
                    catch (Exception e)
                    {
                        success = false;
                        Debug.LogError("DataSerializer: could not write " + pair.Key);
                        Debug.LogException(e);
                    }
                }

                foreach (string key in written)
                {
                    _staged.Remove(key);
                }
            }

            if (callback != null)
            {
                callback(success);
            }
        }

        private static void Write(string key, object data)
        {
            string path = GetPath(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string json = JsonConvert.SerializeObject(data, _settings);
            // Write a temporary file first so a failed write never leaves half a save behind.
            string temp = path + ".tmp";
            File.WriteAllText(temp, json, new UTF8Encoding(false));
            File.Move(temp, path, true);
        }

        private static string GetPath(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key is empty", nameof(key));
            }

            var name = new StringBuilder(key.Length);
            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char c in key)
            {
                name.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            }

            string root = Application.persistentDataPath;
            if (string.IsNullOrEmpty(root))
            {
                root = ".";
            }

            return Path.Combine(root, name + Extension);
        }
    }
}
