/*
 * Downloads a JSON list of recommended apps and fills a scroll view with one row per app. Start
 * checks that the row prefab and content container are assigned, then starts loadRecommendApps.
 * That coroutine requests the JSON and retries every second until a 200 response parses and the
 * rows are built, then hides the loading object. setRecommendInfo instantiates the prefab for each
 * entry except excludeAppId, hands the entry to the row's RecommendAppRow and parents the row
 * under the content.
 */
using JsonUtility = UnityEngine.JsonUtility;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RecommendApp
{
    public class RecommendAppList : MonoBehaviour
    {
        const string jsonUrl = "https://cdn.studio.example/recommend_apps/recommend-apps.json";

        [SerializeField]
        GameObject recommendAppRowPrefab;

        [SerializeField]
        GameObject scrollViewContent;

        [SerializeField]
        GameObject loading;

        // this value exclude of AppList.
        [SerializeField]
        string excludeAppId;

        void Start()
        {
            // Without either reference, the list stays empty and no request is sent.
            if (recommendAppRowPrefab == null)
            {
                Debug.LogWarning(nameof(recommendAppRowPrefab) + " is null");
                return;
            }
            if (scrollViewContent == null)
            {
                Debug.LogWarning(nameof(scrollViewContent) + " is null");
                return;
            }

            StartCoroutine(loadRecommendApps());
        }

        System.Collections.IEnumerator loadRecommendApps()
        {
            bool isContinuation = true;
            // There is no retry limit: the loop runs until it succeeds or until this object's
            // coroutines stop.
            while (isContinuation)
            {
                UnityWebRequest request = UnityWebRequest.Get(jsonUrl);
                yield return request.Send();
                // HTTP and network errors, and any code other than 200, skip parsing and go
                // straight to the one-second wait.
                if (!request.isHttpError && !request.isNetworkError && request.responseCode == 200)
                {
                    string jsonText = request.downloadHandler.text;
                    try
                    {
                        RecommendInfo recommendInfo = JsonUtility.FromJson<RecommendInfo>(jsonText);
                        setRecommendInfo(recommendInfo);
                        isContinuation = false;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
                request.Dispose();
                if (isContinuation)
                {
                    yield return new WaitForSeconds(1f);
                }
            }
            if (loading != null)
            {
                loading.SetActive(false);
            }
        }

        void setRecommendInfo(RecommendInfo recommendInfo)
        {
            foreach (AppInfo appInfo in recommendInfo.app_info)
            {
                if (appInfo.id == excludeAppId)
                {
                    continue;
                }
                GameObject row = Instantiate(recommendAppRowPrefab);
                var recommendAppRow = row.GetComponent<RecommendAppRow>();
                if (recommendAppRow == null)
                {
                    Debug.LogWarning(nameof(RecommendAppRow) + " is not attached to prefab.");
                    continue;
                }
                recommendAppRow.SetRecommendApp(appInfo);
                // SetParent keeps world scale by default, which can change the local scale under a
                // scaled canvas, so the scale is reset next; Vector2.one becomes a Vector3 with z
                // of 0.
                row.transform.SetParent(scrollViewContent.transform);

                // スケールが小さくなっていることへの対策
                row.transform.localScale = Vector2.one;
            }
        }
    }
}
