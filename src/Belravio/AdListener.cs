/*
 * Gives each ad category its own set of C# events for load, load failure, opening, close and
 * leaving the app, so callers can subscribe per category. Each Invoke method raises its event with
 * the category, plus the error message for load failure. VideoAdListener adds a rewarded event for
 * video ads.
 */
using System;

namespace Belravio
{
    /// <summary>
    /// 広告からのイベントを通知するリスナー   
    /// Admobのデリゲートを個別広告カテゴリから扱いやすくするために使用
    /// </summary>
    public class AdListener
    {
        /// <summary> 広告がロードされた時の通知処理 </summary>
        public event Action<AdCategory> OnAdLoaded;

        /// <summary> 広告がロードされなかった時の通知処理 </summary>
        public event Action<AdCategory, string> OnAdFailedToLoad;

        /// <summary> 広告が表示される時の通知処理 </summary>
        public event Action<AdCategory> OnAdOpening;

        /// <summary> 広告が閉じられた時の処理 </summary>
        public event Action<AdCategory> OnAdClosed;

        /// <summary> ユーザーがアプリから離れる時の処理 </summary>     
        public event Action<AdCategory> OnAdLeavingApplication;

        public void InvokeAdLoaded(AdCategory category)
        {
            // The null check means raising an event with no subscribers does nothing, instead of
            // throwing NullReferenceException.
            if (OnAdLoaded == null)
            {
                return;
            }

            OnAdLoaded(category);
        }

        public void InvokeAdFailedToLoad(AdCategory category, string message)
        {
            if (OnAdFailedToLoad == null)
            {
                return;
            }

            OnAdFailedToLoad(category, message);
        }

        public void InvokeAdOpening(AdCategory category)
        {
            if (OnAdOpening == null)
            {
                return;
            }

            OnAdOpening(category);
        }

        public void InvokeAdClosed(AdCategory category)
        {
            if (OnAdClosed == null)
            {
                return;
            }

            OnAdClosed(category);
        }

        public void InvokeAdLeavingApplication(AdCategory category)
        {
            if (OnAdLeavingApplication == null)
            {
                return;
            }

            OnAdLeavingApplication(category);
        }
    }

    /// <summary>
    /// Listener for rewarded video: it has every base event plus OnAdRewarded, which is raised with
    /// the same null check.
    /// </summary>
    public class VideoAdListener : AdListener
    {
        public event Action<AdCategory> OnAdRewarded;

        public void InvokeAdRewarded(AdCategory category)
        {
            if (OnAdRewarded == null)
            {
                return;
            }

            OnAdRewarded(category);
        }
    }
}
