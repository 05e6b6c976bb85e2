/*
 * Data classes that JsonUtility fills from the recommended-app JSON. Public field names must match
 * the JSON keys, and nested types need [Serializable] to be read. AppInfo's properties pick the
 * subtitle by device language and the icon and store links by platform. JsonUtility ignores
 * properties, so they only read the parsed fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RecommendApp
{
    [Serializable]
    public class RecommendInfo
    {
        public List<AppInfo> app_info;

    }
    [Serializable]
    public class AppInfo
    {
        public string id;
        public string title;
        public SubTitle sub_title;
        public IconUrl icon_url;
        public StoreUrl store_url;

        public string sub_title_text
        {
            get
            {
                // Japanese gets jp; every other language falls back to en.
                if (Environment.Language == SystemLanguage.Japanese)
                {
                    return sub_title.jp;
                }
                else
                {
                    return sub_title.en;
                }
            }
        }

        public string icon_url_text
        {
            get
            {
                // Only iPhone gets ios; Android, the editor and any other platform use android.
                if (Environment.Platform == RuntimePlatform.IPhonePlayer)
                {
                    return icon_url.ios;
                }
                else
                {
                    return icon_url.android;
                }
            }
        }

        public string store_url_text
        {
            get
            {
                if (Environment.Platform == RuntimePlatform.IPhonePlayer)
                {
                    return store_url.ios;
                }
                else
                {
                    return store_url.android;
                }
            }
        }
    }
    [Serializable]
    public class SubTitle
    {
        public string jp;
        public string en;
    }
    [Serializable]
    public class IconUrl
    {
        public string ios;
        public string android;
    }
    [Serializable]
    public class StoreUrl {
        public string ios;
        public string android;
    }
}
