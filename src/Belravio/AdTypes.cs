/*
 * The ad enums shared by AdManager, its module and the AppConfig asset: the game's ad categories
 * (one ad unit each), the ad format of a unit, and the banner's size and screen position.
 */
namespace Belravio
{
    /// <summary>
    /// 広告カテゴリ。AppConfigの広告ユニットのCategory文字列はこの名前で書かれる。
    /// </summary>
    public enum AdCategory
    {
        banner,
        interstitialResume,
        interstitialNext,
        reward,
    }

    /// <summary> 広告タイプ </summary>
    public enum AdType
    {
        Banner,
        Interstitial,
        RewardedVideo,
    }

    /// <summary> バナーの表示サイズ </summary>
    public enum BannerAdSize
    {
        Banner,
        SmartBanner,
    }

    /// <summary> バナーの表示位置 </summary>
    public enum BannerAdPosition
    {
        Top,
        Bottom,
    }
}
