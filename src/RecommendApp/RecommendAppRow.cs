/*
 * Displays one recommended app: its title, a localized subtitle and an icon fetched over the
 * network, and opens the app's store page when its button is clicked. SetRecommendApp stores the
 * entry and fills the texts, then hides the icon and starts loadIconImage. That coroutine retries
 * every second until it gets a 200 response, then builds a sprite from the texture and shows the
 * image.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace RecommendApp
{
    public class RecommendAppRow : MonoBehaviour
    {
        [SerializeField]
        Button button;

        [SerializeField]
        Text titleText;

        [SerializeField]
        Text subTitleText;

        [SerializeField]
        Image iconImage;

        AppInfo appInfo;

        void Start()
        {
            if (button != null)
            {
                // The listener reads appInfo at click time, so it works whether SetRecommendApp
                // ran before or after Start, and does nothing until an entry is set.
                button.onClick.AddListener(() =>
                {
                    if (appInfo != null)
                    {
                        Application.OpenURL(appInfo.store_url_text);
                    }
                });
            }
        }

        public void SetRecommendApp(AppInfo appInfo)
        {
            this.appInfo = appInfo;
            if (titleText != null)
            {
                titleText.text = appInfo.title;
            }
            if (subTitleText != null)
            {
                subTitleText.text = appInfo.sub_title_text;
            }
            if (iconImage != null)
            {
                iconImage.gameObject.SetActive(false);
                StartCoroutine(loadIconImage(appInfo.icon_url_text));
            }
        }

        System.Collections.IEnumerator loadIconImage(string iconImageUrl)
        {
            bool isContinuation = true;
            while (isContinuation)
            {
                UnityWebRequest request = UnityWebRequest.Get(iconImageUrl);
                // Passing true keeps the downloaded texture readable on the CPU.
                var downloadTexture = new DownloadHandlerTexture(true);
                request.downloadHandler = downloadTexture;
                yield return request.Send();
                if (request.isHttpError || request.isNetworkError || request.responseCode != 200)
                {
                    request.Dispose();
                    yield return new WaitForSeconds(1f);
                    continue;
                }
                iconImage.gameObject.SetActive(true);

                var texture = downloadTexture.texture;
                // The rect covers the whole texture, with the pivot at the bottom-left corner and
                // one pixel per unit.
                iconImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 1f);
                request.Dispose();

                isContinuation = false;
            }
        }
    }
}
