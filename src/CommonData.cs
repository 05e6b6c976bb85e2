/*
 * Holds the game's shared static state and loads, creates and writes the save data. SaveData is
 * the serialized record: lock, clear and star arrays per pack and stage sized NUM_PACK by
 * NUM_STAGE, plus hint count, flags, first-install version and first-launch date. Awake reads the
 * record stored under PACKAGE_NAME. When there is none, it builds a fresh record, writes it and
 * logs a day-0 launch event; otherwise it fills in missing fields and derives the static day count
 * from day0. Awake always ends with Save, so those repairs are written back. Save is public and
 * static for writes after saveData changes.
 */
using UnityEngine;
using System;
using Belravio;

public class CommonData : MonoBehaviour
{
    [Serializable]
	public class SaveData
	{
		public bool[] packLocked;
		public bool[] packCompleted;
		public bool[,] stageLocked;
		public bool[,] stageCleared;
		public int[,] stageStars;
		public int currentPack;
		public int currentStage;
		public int numHint;
		public bool adRemoved;
		public bool reviewed;
        public bool recommendShown;
        public string firstInstallVersion;
        public DateTime day0; // 初回起動日

		public SaveData()
		{
			// With NUM_PACK 5 and NUM_STAGE 40, each two-dimensional array is 5 by 40.
			packLocked = new bool[ConstantValue.NUM_PACK];
			packCompleted = new bool[ConstantValue.NUM_PACK];
			stageLocked = new bool[ConstantValue.NUM_PACK, ConstantValue.NUM_STAGE];
			stageCleared = new bool[ConstantValue.NUM_PACK, ConstantValue.NUM_STAGE];
			stageStars = new int[ConstantValue.NUM_PACK, ConstantValue.NUM_STAGE];


			// ALL PACK INFO INITIALIZE

			for (int i = 0; i < ConstantValue.NUM_PACK; i++)
			{
				packLocked[i] = false;
				packCompleted[i] = false;
				for (int j = 0; j < ConstantValue.NUM_STAGE; j++)
				{
                    // 最初の３面以外はロック
                    if (j <= 2)
                    {
                        stageLocked[i, j] = false;
                    }
                    else
                    {
                        stageLocked[i, j] = true;
                    }
					stageCleared[i, j] = false;
					// Stars start at -1 for every stage rather than 0.
					stageStars[i, j] = -1;
				}
			}
			currentPack = 0;
			currentStage = 0;

			numHint = 10;

			adRemoved = false;
			reviewed = false;
            day0 = System.DateTime.Today;
            // day is CommonData's static field, which the nested class can reach; building a new
            // record resets it to 0.
            day = 0;
            recommendShown = false;
            firstInstallVersion = Application.version;
        }
		public override string ToString()
		{
            return string.Format("i:{0}, s:{1}", 0,0);
		}
	}

	// SAVE VARIABLES
	public static int stageIndex;
    public static int packIndex = 0;
    public static int animetionType; // enter アニメーションの切り替え
    public static float panelReputInterval; // 新面パネルの出現にかかる時間

    //Data
    public static SaveData saveData;

    //test
    public static int dbgStage;

    // 起動からの経過日数
    public static int day;

    // 広告解除
    public static bool isRestore;
    public static bool isAdremove;

    // インタースティシャル広告
    public static DateTime timeInterstitial;

    void Awake() //スクリプト作成時に一回だけ実行される
    {
        // timing of 日にちの更新。広告タイミングでしか使用しない
        CommonData.timeInterstitial = DateTime.MinValue;

        //----save information----
        saveData = DataSerializer.GetData<SaveData>(ConstantValue.PACKAGE_NAME);
		if (saveData == null)
		{
            // 初期状態からスタート
			Debug.Log("first day(" + System.DateTime.Now.Day + ")");
			// With no stored record, the new one is written right away, before the Save call at
			// the end of Awake writes it again.
			saveData = new SaveData();
			DataSerializer.SetData(ConstantValue.PACKAGE_NAME, saveData, false);
			DataSerializer.Apply(null);

            // FB event を飛ばす
            AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_LAUNCH, new AnalyticsParameter[]{
                new AnalyticsParameter(ConstantValue.FBPARAM_DAY, "" + 0),
                });
        }
        else
        {
            // 起動からの日数を取る
            Debug.Log("save day0 (" + saveData.day0 + ") year " + saveData.day0.Year);
            Debug.Log("installVersion(" + saveData.firstInstallVersion + ")");

            // Version 1.1.2 で登場
            // 初回起動Versionを保存してなかったので保存項目増やした
            // それまでからのアップデート時は、firstInstallVersionがnullになる
            if (saveData.firstInstallVersion == null){
                saveData.firstInstallVersion = "1.0.0";
                Debug.Log("  yes null");
            }else if (saveData.firstInstallVersion.Length == 0){
                Debug.Log("  not null length 0");
            }
            else
            {
                Debug.Log("  what???" + saveData.firstInstallVersion);
            }

            // 初回起動日を日にちのベースとする (save.day0)
            // FBへの送信も合わせておこなう
            // day : その時の起動日数次第で更新される日数
            if (saveData.day0.Year < 1900)
            {
                // 初期起動時
                saveData.day0 = System.DateTime.Today;
                day = 0;

                // FB event を飛ばす
                AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_LAUNCH, new AnalyticsParameter[]{
                    new AnalyticsParameter(ConstantValue.FBPARAM_DAY, "" + 0),
                    });
            }
            else
            {
                // 日次が更新されたか
                System.TimeSpan useTime = System.DateTime.Today - saveData.day0;
                // Example: day0 on the 1st and today the 4th gives 3; day is static and 0 at
                // startup, so 3 > 0 updates it and logs a launch event. On the first calendar day
                // tempDay is 0 and this branch sends nothing.
                int tempDay = useTime.Days;
                if (tempDay > day)
                {
                    // 起動日数が進んだ
                    day = tempDay;

                    // FB event を飛ばす
                    AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_LAUNCH, new AnalyticsParameter[]{
                        new AnalyticsParameter(ConstantValue.FBPARAM_DAY, "" + day),
                        });
                    Debug.Log("fbevent launch!!!" + day);
                }
                Debug.Log("day " + day);
            }
            Debug.Log("OK day :" + day);
		}
		// Writes back on every launch any change made above, such as a filled firstInstallVersion
		// or a reset day0.
		Save();
	}

    public static void Save()
	{
		// SetData followed by Apply(null) is the same write pair used in the first-run branch of
		// Awake.
		DataSerializer.SetData(ConstantValue.PACKAGE_NAME, saveData, false);
		DataSerializer.Apply(null);
	}

}
