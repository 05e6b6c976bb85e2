/*
 * Central table of static game settings: save key, resource folder names, board size, colors,
 * timings, pack and stage counts, store and contact links, analytics event and parameter names,
 * and display texts. The fields are public static and not readonly, so any code can change them at
 * runtime. NUM_PACK and NUM_STAGE size every array in CommonData.SaveData. The FBEVENT and FBPARAM
 * strings are the names passed to AnalyticsManager.LogEvent.
 */
using UnityEngine;

public class ConstantValue : MonoBehaviour {

	/********************************** CONSTANT VALUE ************************************/

	public static string PACKAGE_NAME = "com.gamestart.erase";
	public static string DIR_STAGEDATA = "StageData";
	public static string DIR_TOPANIMATION = "TopAnimation";

	/// <summary>
	/// The board is 24 rows by 18 columns.
	/// </summary>
	public static int GAMEBOARD_ROW = 24; 
	public static int GAMEBOARD_COL = 18;


	// INDEX OF PANEL-ARRAY
	public static int INDEX_OPENINGPANEL = 30;


	/// <summary>
	/// Components are in Unity's 0 to 1 range; there is no alpha value in this set.
	/// </summary>
	public static float BGCOLOR_R = 0.9607843f;
	public static float BGCOLOR_G = 0.9372549f;
	public static float BGCOLOR_B = 0.8901961f;

	public static float COLOR_DIVISION_NUM = 20;
	public static float COLOR_INTERVAL = 0.01f;
	public static float PANEL_GAP = 5.820925f; 
	public static float PANEL_SCALE = 275f; 
	public static float START_INTERVAL = 1.5f;
	public static float CLEAR_INTERVAL = 0.2f;
	public static float COLORBUTTON_INDENT = 170f;


	// NUM OF PACK & STAGE
	public static int NUM_PACK = 5;
	/// <summary>
	/// These two fix the shape of SaveData's arrays and the loops that fill them; PACKNAMES below
	/// has one name per pack, five in all.
	/// </summary>
	public static int NUM_STAGE = 40;

	public static Color PACK_COLOR_LASTPLAYED = new Color(0f, 0.7372549f, 0.6784314f, 1f);
	public static Color PACK_COLOR_LOCKED = new Color(0.1882353f, 0.18431373f, 0.19215687f, 1f );
 	public static Color PACKBUTTON_COLOR_DEFAULT = new Color(0.84313726f, 0.7490196f, 0.63529414f, 1f);
	public static Color PACKBATCH_COLOR_COMPLETED = new Color( 1, 0.30588236f, 0, 1f );
	public static Color PACKBATCH_COLOR_NEWOPENED = new Color(0.92941177f, 0.72156864f, 0.39607844f, 1f);

	public static Color STAGEBUTTON_BASE_COLOR_OPENED = new Color(1, 1, 1, 1);
	public static Color STAGEBUTTON_BASE_COLOR_CLEARED = new Color( 0.9882353f, 0.6901961f, 0.21176471f, 1f );
	public static Color STAGEBUTTON_BASE_COLOR_LOCKED = new Color(0.1882353f, 0.18431373f, 0.19215687f, 1f );
	/// <summary>
	/// Static initializers run in declaration order, so this copies the cleared base color only
	/// because that field is declared above it. Color is a struct, so later changes to either field
	/// don't affect the other.
	/// </summary>
	public static Color STAGEBUTTON_CIRCLE_COLOR_OPENED = STAGEBUTTON_BASE_COLOR_CLEARED;

    public static string REVIEW_URL_IOS = "https://itunes.apple.com/us/app/itunes-u/id1385345102?action=write-review";
	public static string REVIEW_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.gamestart.erase";

	public static string[] PACKNAMES = {"Simple", "Easy", "Normal", "Hard", "Expert"};

    // FB EVENT
    public static string FBEVENT_PLAYSTAGE = "play_stage";
    public static string FBEVENT_CLEARSTAGE = "clear_stage";
    public static string FBEVENT_USEHINT = "use_hint";
    public static string FBEVENT_LAUNCH = "launch";
    public static string FBEVENT_ADCL_INST_CL = "ad_click_interstitial_stage_clear"; // スコア結果後に出る
    public static string FBEVENT_ADSW_INST_CL = "ad_show_interstitial_stage_clear";
    public static string FBEVENT_ADCL_INST_RT = "ad_click_interstitial_return"; // 戻る操作時に出る（通常ゲームには出てこない）
    public static string FBEVENT_ADSW_INST_RT = "ad_show_interstitial_return";
    public static string FBEVENT_ADCL_BN = "ad_click_banner_footer"; // 下部バナーの表示
    public static string FBEVENT_ADWT_RW = "ad_watched_reward_movie_hint"; // リワード広告を見てヒントを得た
    public static string FBEVENT_ADSW_RW = "ad_begin_reward_movie_hint";  // リワード広告画面の表示
    public static string FBEVENT_ADRM = "no_ads_purchased";  // 広告削除

    /// <summary>
    /// Parameter key for the day count that is attached to launch and resume-interstitial events.
    /// </summary>
    public static string FBPARAM_DAY = "day";
    public static string FBPARAM_STAGE = "stage";
    public static string FBPARAM_TIME = "time";

    public static string EMAIL_ANDROID = "mailto:developer@mail.example";
    public static string EMAIL_IOS = "mailto:contact@studio.example";

	/// <summary>
	/// Three labels, so lookups must index 0 to 2.
	/// </summary>
	public static string[] TEXT_CLEAR = {"Fair", "Good", "Excellent!!"};

	public static int[] HINT_STAGES = {4, 12, 20, 28, 36};

}
