/*
 * Loads the UI text for the device language from an AES-encrypted JSON file in Resources into a
 * key-to-text dictionary and serves lookups from it. Setup picks the Japanese file when the system
 * language is Japanese and the English one otherwise, decrypts it, and copies every JSON entry
 * into the dictionary.
 */
using System.Collections.Generic;
using Belravio;
using LitJson;
using UnityEngine;
using System.Text;

public class LocalizationManager : Singleton<LocalizationManager>
{
    private const string CryptKey = "YOUR_LOCALIZATION_CRYPT_KEY";
    private const string CryptIV = "YOUR_LOCALIZATION_CRYPT_IV";

    private Dictionary<string, string> dic;
    public static int localizationDbg = 0;

    protected override void Setup()
    {
        dic = new Dictionary<string, string>();
        var assets = Resources.Load<TextAsset>("Localization/" + GetLocalizationFileName());
        string file = DecryptLocalizeFile(assets.bytes);
        JsonData jsonData = JsonMapper.ToObject(file);
        foreach (var key in jsonData.Keys)
        {
            //jsonDictに格納
            dic.Add(key, (string)jsonData[key]);
        }

        Resources.UnloadAsset(assets);
    }

    string GetLocalizationFileName()
    {
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            return "localization_ja";
        }
        else
        {
            return "localization_en";
        }
    }

    public string GetText(string key)
    {
        // While NativePlugin.localizeDbg is non-zero, every lookup first reloads and decrypts the
        // whole file.
        if (NativePlugin.localizeDbg != 0)
        {
            Setup();
        }

        // A key that is not in the file throws KeyNotFoundException.
        return dic[key];
    }

    public static byte[] EncryptLocalizeFile(string json)
    {
        return AesCryptography.Encrypt(Encoding.UTF8.GetBytes(json), CryptKey, CryptIV);
    }

    public static string DecryptLocalizeFile(byte[] data)
    {
        var bytes = AesCryptography.Decrypt(data, CryptKey, CryptIV);
        var result = Encoding.UTF8.GetString(bytes);
        // Trailing NUL characters left after decoding are removed so that JsonMapper sees only the
        // JSON text.
        return result.TrimEnd('\0');
    }
}
