/*
 * Holds per-panel data for the main game board and a link back to GameSceneControllerWrapper, plus
 * enums and static tables for panel shapes and animations. The data covers color, location key,
 * search direction, distance, model and turn side. The static helpers are pure: one maps a corner
 * panel type to the opposite corner, and the other packs coordinates and a type into one integer
 * key.
 */
using UnityEngine;

//メインシーンでのパネルの挙動を操作する部品
public class PanelController : MonoBehaviour {
    //ほか参照先
    public GameSceneControllerWrapper gameSceneControllerWrapper;
    
    //パネル回転用変数
    public enum DIRECTION
    {
        TOP = 0,
        BOTTOM,
        LEFT,
        RIGHT,
        ALL
    };

    //フリックのアクションの話
    public enum ANIMATION_TYPE
    {
        TYPE1 = 0,
        TYPE2,
        TYPE3,
        TYPE4,
        TYPE5
    };
    // オブジェクトのポジションとアニメーションの種類決め
	public static float[] reputIntervals = {1.0f, 1.0f, 1.2f, 1.0f, 1.0f };
	//ヒントの場合はどのアニメーションが発生するのか。
	public static int[,] hintPanelTypes = { {1, 4, 5}, // パネルが直角になっている
                                            {2, 3, 5}, // パネルが直角になっている
                                            {2, 3, 5}, // パネルが直角になっている
                                            {1, 4, 5}, // パネルが直角になっている
                                            {5, 5, 5} // パネルが正方形
	};

	// クリアがの時のアニメーションの種類
	public enum PANEL_TYPE
	{
		/// <summary>
		/// These 1 to 5 values are the ones stored in hintPanelTypes and handled by
		/// getCounterPanelType.
		/// </summary>
		TOP_LEFT = 1,
		BOTTOM_LEFT = 2,
		BOTTOM_RIGHT = 3,
		TOP_RIGHT = 4,
		SQUARE = 5
	};

	// パネルの種類(透明かどうか)
	public enum MODEL_TYPE
	{
		SQUARE = 0,
		TRIANGLE = 5,
		SQUARE_CORNER = 10,
		TRIANGLE_CONER = 15,
		TRIANGLE_CONER_A = 20, //変更後 透明パネルを挟んでいる時のアニメの種類
		TRIANGLE_CONER_B = 25
	};
	// パネルの向き
	public enum CORNER_TYPE
	{
		TOP_LEFT =0,
		BOTTOM_LEFT = 1,
		BOTTOM_RIGHT =2,
		TOP_RIGHT = 3,
		NOT_CORNER =-1 // 一応決めて置く
	};

	public int colorIdx;  //色管理
	public int locationKey;  //パネルのキー
	public int searchDirection;  //特定のパネルを探す際に使用する
	public int distance;

	public int modelIndex;  //パネルの種類を管理する
	
	public bool isSide;  //左回りか

	// Use this for initialization
	void Start () {

    }

	//指定されたパネルの逆サイドのパネルの取得を行う
	// ex) [1 → 3]
	public static int getCounterPanelType(int panelType)
	{
		// パネルの種類によって相対的なアニメの種類決め
		switch (panelType) {
		// Opposite corners swap, so 1 gives 3 and 2 gives 4; SQUARE and any other value fall
		// through to 5.
		case (int)PANEL_TYPE.TOP_LEFT:
			return (int)PANEL_TYPE.BOTTOM_RIGHT;
		case (int)PANEL_TYPE.BOTTOM_LEFT:
			return (int)PANEL_TYPE.TOP_RIGHT;
		case (int)PANEL_TYPE.BOTTOM_RIGHT:
			return (int)PANEL_TYPE.TOP_LEFT;
		case (int)PANEL_TYPE.TOP_RIGHT:
			return (int)PANEL_TYPE.BOTTOM_LEFT;
		default:
			return (int)PANEL_TYPE.SQUARE;
		}
	}

	//指定したパラメータからロケーションキーを作成
	public static int makeLocationKey(int x, int y, int panelType)
	{
		// Example: x=2, y=3, panelType=4 gives 20304; keys stay distinct only while panelType and
		// y are below 100.
		return 10000 * x + 100 * y + panelType;
	}
    
	public void completedPanelAnimation()
    {
        Debug.Log("completePanelAnimation");
    }
}
