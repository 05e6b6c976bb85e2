/*
 * Runs one stage of a colour-fill puzzle. It builds a grid of full and half panels from a text
 * asset, lets the player pick a colour button and flood-fill a connected region of one colour, and
 * detects the clear state when every cell is one full panel of a single colour. loadStageData must
 * run before setButtonColor and prePlay, because they read colorArray, numColor and
 * currentPanelMap, which it fills. Touches go through reversePanels, which flips panels
 * breadth-first and schedules rePutPanelObject to rebuild each flipped object, merging two
 * matching halves into a full panel. Each counted step pushes an entry onto the colour and split
 * histories, which undo pops and reStart discards, and hint replays the stored solution moves
 * through the same path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;
using Belravio;

public class GameSceneController : MonoBehaviour {
	
	[SerializeField] GameSceneControllerWrapper gameSceneControllerWrapper;
	[SerializeField] ShopController shopController;
	
	[SerializeField] GameObject			GameBoard;
	[SerializeField] GameObject			header;
	/// <summary>
	/// Panel prefabs, indexed by modelType plus CommonData.animetionType. loadPanel uses modelType
	/// 0 for a full panel and 5 for a half, so with animetionType set to 2 in loadStageData the
	/// prefabs at indexes 2 and 7 are used.
	/// </summary>
	[SerializeField] GameObject[]		panel;
	[SerializeField] Image				wrap;
	/// <summary>
	/// One button per colour slot, in the same order as colorArray; setButtonColor hides the slots
	/// past the stage's colour count.
	/// </summary>
	[SerializeField] GameObject[]		colorButton;
	[SerializeField] GameObject 		stepCountLabel;
	[SerializeField] GameObject 		totalCountLabel;
	[SerializeField] GameObject			animRestartBtn;
	[SerializeField] GameObject 		uiButtons;
	[SerializeField] GameObject         colorButtonBase;
	[SerializeField] GameObject			txtClearStage;
	[SerializeField] GameObject			shade;
	[SerializeField] GameObject			reviewDialogPrefab;
	[ SerializeField] GameObject			focusHandPrefab;
	[ SerializeField] GameObject			focusHand2DPrefab;
	[ SerializeField] GameObject			focusGameboardPrefab;
	[ SerializeField] GameObject			focusBackPrefab;
	[ SerializeField] GameObject			focusBack2DPrefab;
	/// <summary>
	/// Result star images revealed by doSuccessAnimation; starMark holds the in-game stars that
	/// reversePanels hides and that undo and reStart show again.
	/// </summary>
	[ SerializeField] GameObject[]			starGot;
	[ SerializeField] GameObject[]			starLost;
	[ SerializeField] GameObject[]			starMark;
	[ SerializeField] GameObject			confetti;
	[ SerializeField] GameObject[]			animCharacters;
	[ SerializeField] GameObject			animCongraturations;
	[ SerializeField] GameObject			nextButton;
	[ SerializeField] GameObject			tutorialMessage;
	public GameObject hintLabel;
	[ SerializeField] GameObject			canvas;

	public static float panelInterval = 0.1f;
	/// <summary>
	/// Maps a location key (x*10000 + y*100 + panel type) to the root GameObject of the panel now
	/// in that place; a cell holds either one type 5 key or two half-panel keys. Every method that
	/// splits, merges or rebuilds a panel updates this map along with the scene.
	/// </summary>
	Dictionary<int, GameObject> currentPanelMap;
	/// <summary>
	/// Colour index of every panel right after loading; only prePlay fills it and only reStart
	/// reads it.
	/// </summary>
	Dictionary<int, int> initialColorMap;

	/// <summary>
	/// One dictionary per counted step, mapping each flipped panel's key to the colour it had
	/// before that step; its count follows stepCount, which undo uses as the index of the last
	/// entry.
	/// </summary>
	private List<Dictionary<int,int>> historyColorMaps;
	/// <summary>
	/// Solution moves read from the stage file; each entry carries only a location key and a colour
	/// index and is never placed in the scene.
	/// </summary>
	private List<PanelController> hintList;
	/// <summary>
	/// Keys of all panels created while operationStatus is OPENING; reStart uses them to split any
	/// of those panels that were merged.
	/// </summary>
	private List<int> initialDevideList;
	/// <summary>
	/// For each counted step, the keys of the half-panel pairs merged during that step, stored as
	/// key then counter key, so undo can split them again.
	/// </summary>
	private List<List<int>> historyDevideLists;
	public static float panelType;
	public static bool showHintdialog = false;
	public static bool showReviewdialog = false;

	/// <summary>
	/// Stage colours in file order; a panel's colorIdx and a colour button's index both point into
	/// this array.
	/// </summary>
	private Color[] colorArray;
	private Dictionary<int, GameObject>[] hintArray;
	/// <summary>
	/// numHint is the number of solution moves and also the step count that keeps all three stars.
	/// idxHintArray is the last solution move hint will replay, idxColorArray is the selected
	/// colour, and idxReversingColor is the colour the current reversePanels call is applying.
	/// </summary>
	private int numColor, numHint, idxHintArray, idxColorArray, idxReversingColor;
	private int stepCount;
	private int initialColorIdx;
	/// <summary>
	/// Stars the current play would earn, from 3 down to 1; reversePanels lowers it and undo and
	/// reStart raise it.
	/// </summary>
	private int stars = 3;
	/// <summary>
	/// While true, setColor shakes the button instead of changing the selection.
	/// </summary>
	private bool naviOn = false;
	private bool animating = false;
	/// <summary>
	/// True while the board still holds the state left by the last hint; a counted touch or an undo
	/// clears it, so the next hint restarts the board first.
	/// </summary>
	private bool preHint = false;
	/// <summary>
	/// Gate for the polling loops in hint: hint sets it to true and waits until pushFocusButton
	/// sets it to false.
	/// </summary>
	private bool loopStopper = true;
	GameObject reviewDialog;

	/// <summary>
	/// Keep a shake from starting while one is still running; colorbuttonVibing is shared by all
	/// colour buttons.
	/// </summary>
	bool gameboardVibing = false;
	bool colorbuttonVibing = false;

	GameObject focusHand;
	GameObject focusHand2D;
	GameObject focusBack;
	GameObject focusBack2D;
	GameObject focusGameboard;

	public void backToStage(){//戻るボタン
		SceneManager.LoadScene("Stage");
	}
	
	/// <summary>
	/// Copies every panel's current colour index into initialColorMap. It must run after
	/// loadStageData has filled currentPanelMap, or reStart has nothing to restore.
	/// </summary>
	public void prePlay(){	//盤面をリセットする前の情報を確保
		foreach (var item in currentPanelMap){
			PanelController con = item.Value.GetComponentInChildren<PanelController>();
			initialColorMap[item.Key] = con.colorIdx;
		}
	}

	/// <summary>
	/// Sets up a stage: blocks touches, creates the hidden focus objects, resets step, star and
	/// history state, parses the stage text asset into colours, panels and hint moves, fills the
	/// counters and reopens touch after 0.9 s.
	/// </summary>
	public IEnumerator loadStageData()
	{
		// On the first two stages of pack 0 the canvas and board are moved down 31 units;
		// doSuccess moves the confetti up by the same amount on those stages.
		if(CommonData.saveData.currentPack == 0)
        {
			if (CommonData.saveData.currentStage == 0 || CommonData.saveData.currentStage == 1)
			{
				canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y - 31f, canvas.transform.position.z);
				GameBoard.transform.position = new Vector3(GameBoard.transform.position.x, GameBoard.transform.position.y - 31f, GameBoard.transform.position.z);
			}
		}
		
		// Touches stay blocked until the board is built and the opening animations have had 0.9
		// seconds.
		GameSceneControllerWrapper.canTouchPanel = false;


		//フォーカスオブジェクト準備
		focusBack = Instantiate(focusBackPrefab);
		// The focus objects are created once, hidden, and reused by hint for every solution move.
		focusBack.SetActive (false);

		focusHand = Instantiate(focusHandPrefab);
		focusHand.SetActive(false);

		focusHand2D = Instantiate(focusHand2DPrefab);
		focusHand2D.SetActive (false);
		Transform tf;
		tf = focusHand2D.transform.GetChild (0);
		// Each of the six children of the board-side hand gets a reference back to this
		// controller.
		tf.GetComponent<focusHandController>().gameSceneController = this;
		tf = focusHand2D.transform.GetChild (1);
		tf.GetComponent<focusHandController>().gameSceneController = this;
		tf = focusHand2D.transform.GetChild (2);
		tf.GetComponent<focusHandController>().gameSceneController = this;
		tf = focusHand2D.transform.GetChild (3);
		tf.GetComponent<focusHandController>().gameSceneController = this;
		tf = focusHand2D.transform.GetChild (4);
		tf.GetComponent<focusHandController>().gameSceneController = this;
		tf = focusHand2D.transform.GetChild (5);
		tf.GetComponent<focusHandController>().gameSceneController = this;

		focusGameboard = Instantiate(focusGameboardPrefab);
		focusGameboard.SetActive (false);


		// Offsets every panel prefab index; rePutPanelObject subtracts it again to recover the
		// model type.
		CommonData.animetionType = 2;
		
		stepCount = 0;
		
		stars = 3;

		currentPanelMap = new Dictionary<int, GameObject>();
		initialColorMap = new Dictionary<int, int>();		
		initialDevideList = new List<int>();
		historyDevideLists = new List<List<int>>();
		
		historyColorMaps = new List<Dictionary<int,int>>();		
		
		hintList = new List<PanelController>();
		
		Debug.Log(" sdata_1.1.0");		
		
		string stagedataSource = "1.1.0";
		// The asset path is DIR_STAGEDATA, the fixed folder 1.1.0, the pack index and the stage
		// index. If no asset is found, textAsset is null and reading its text throws a
		// NullReferenceException.
		TextAsset textAsset = Resources.Load( ConstantValue.DIR_STAGEDATA + "/" + stagedataSource + "/" + CommonData.saveData.currentPack + "/" + CommonData.saveData.currentStage ) as TextAsset;
		string[] lines = textAsset.text.Split( char.Parse( "\n" ) );

		// The first line holds the colour and hint counts, the next numColor lines hold one RGB
		// colour each, then come GAMEBOARD_ROW board lines, a line of hint positions and a line of
		// hint types and colours; any later lines are ignored.
		for ( int i = 0; i < lines.Count(); i++ ) {
			string[] strings = lines[i].Split( char.Parse( "," ) );
			if ( i == 0 ) {
				if ( strings.Count() < 2 ) {
				}
				numColor = int.Parse( strings[0] );
				numHint = int.Parse( strings[1] );

				colorArray = new Color[numColor];				
				
			} else if ( i >= 1 && i <= numColor ) {
				if ( strings.Count() < 3 ) {
				}
				// Channels are parsed with the invariant culture, so a dot decimal separator works
				// under any device locale.
				colorArray[i-1] = new Color( float.Parse( strings[0], CultureInfo.InvariantCulture ), float.Parse( strings[1], CultureInfo.InvariantCulture ), float.Parse( strings[2], CultureInfo.InvariantCulture ) );
				
			} else if ( i > numColor && i <= numColor+ConstantValue.GAMEBOARD_ROW ) {
				if ( strings.Count() < ConstantValue.GAMEBOARD_COL ) {
					Debug.LogError( "illigal line["+i+"] "+lines[i] );
				}
				for ( int j = 0; j < ConstantValue.GAMEBOARD_COL; j++ ) {
					// Each comma-separated board cell is three digits: panel type, the colour of
					// that panel and the colour of its counter half. For example, 213 gives type 2
					// with colour 1 and counter colour 3.
					int type   = int.Parse( strings[j].Substring(0,1) );
					int idxCol = int.Parse( strings[j].Substring(1,1) );
					int idxCounterCol = int.Parse( strings[j].Substring(2,1) );
					// Rows are flipped so the first board line is the top row. With numColor 3,
					// the fourth line of the file gives y = GAMEBOARD_ROW-1, and each following
					// line is one row lower.
					loadPanel( true, j, ConstantValue.GAMEBOARD_ROW-1 - (i-(numColor+1)), type, idxCol, idxCounterCol );
				}
			} else if ( i == numColor+ConstantValue.GAMEBOARD_ROW+1 ) {
				// Each hint position is row*100 + column, with rows counted from the top. For
				// example, 305 means column 5 and y = GAMEBOARD_ROW-1-3.
				if ( strings.Count() < numHint ) {
					Debug.LogError( "illigal line["+i+"] "+lines[i] );
				}
				for ( int j = 0; j < numHint; j++ ) {					
					hintList.Add( new PanelController() );
					int x = int.Parse(strings[j])%100;
					int y = ConstantValue.GAMEBOARD_ROW-1 - (int.Parse(strings[j])/100);
					int z = 0;
					// The key is built with type 0 here; the next hint line adds the panel type to
					// it.
					hintList[j].locationKey = PanelController.makeLocationKey ( x, y, z );					
					
				}
				
			} else if ( i == numColor+ConstantValue.GAMEBOARD_ROW+2 ) {
				// Hint types and colours, matched by position to the previous line: entry 23 means
				// panel type 2 is painted with colour index 3.
				if ( strings.Count() < numHint ) {
					Debug.LogError( "illigal line["+i+"] "+lines[i] );
				}
				for ( int j = 0; j < numHint; j++ ) {
					int type = int.Parse(strings[j])/10;
					int idxCol = int.Parse(strings[j])%10;

					hintList[j].locationKey += type;
					hintList[j].colorIdx = idxCol;

				}
			}
		}
        		
		stepCountLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}",0);
		// The total label shows numHint, the step count that still earns three stars.
		totalCountLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}",numHint);
		int numhint = CommonData.saveData.numHint;
        // The shared hint stock is shown capped at 99+.
        if (numhint > 99)
        {
			hintLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}+", 99);
		}else hintLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}", numhint);

		yield return new WaitForSeconds(0.9f);
				
		GameSceneControllerWrapper.canTouchPanel = true;
		
		yield return null;
	}

	/// <summary>
	/// Colours and positions the colour buttons, selects the initial colour and, on the tutorial
	/// stages, starts the tutorial after 0.2 s.
	/// </summary>
	public IEnumerator setButtonColor() {
		// Buttons are laid out by colour rank rather than file order: the colours are copied into
		// Color4Sort and sorted, and each button's position comes from its rank in that order.
		Color4Sort[] sortedColors = new Color4Sort[colorArray.Length];
		for ( int i = 0; i < colorArray.Length; i++ ) {
			sortedColors[i] = new Color4Sort(colorArray[i].r, colorArray[i].g, colorArray[i].b);
		}
		System.Array.Sort(sortedColors);
		float startX;
		// startX centres the row. For n colours from 2 to 4 it is -(n-1)/2 button widths, and 5 or
		// more use -2 widths. With 3 colours and ranks 0, 1 and 2, the buttons land at -INDENT, 0
		// and +INDENT.
		switch (numColor){
			case 2:
				startX = 0.0f - (ConstantValue.COLORBUTTON_INDENT * 0.5f);
				break;
			case 3:
				startX = 0.0f - (ConstantValue.COLORBUTTON_INDENT * 1.0f);
				break;
			case 4:
				startX = 0.0f - (ConstantValue.COLORBUTTON_INDENT * 1.5f);
				break;
			default:
				startX = 0.0f - (ConstantValue.COLORBUTTON_INDENT * 2.0f);
				break;
		}

		for ( int i = 0; i < colorButton.Length; i++ ) {
			if ( i >= colorArray.Length ) {
				colorButton[i].SetActive(false);
			} else {
				// Only the first button keeps its pointer here; the setColor call below then sets
				// the pointers for the initial colour.
				if(i!=0){
					colorButton[i].transform.Find("pointer").gameObject.SetActive(false);
				}
				
				colorButton[i].transform.Find("inCircle").gameObject.GetComponent<Image>().color = colorArray[i];
				int seqNum = 0;
				for ( ; seqNum < sortedColors.Length; seqNum++ ) {
					// The rank is the index of the first sorted entry with exactly the same
					// channels.
					if ( colorArray[i].r == sortedColors[seqNum].r && 
					     colorArray[i].g == sortedColors[seqNum].g && 
					     colorArray[i].b == sortedColors[seqNum].b	
					) {
						break;
					}
				}
				// The colour with rank 0, which has the largest channel sum under Color4Sort,
				// becomes the starting selection that reStart also returns to.
				if ( seqNum == 0 ) {
					initialColorIdx = i;
				}
				colorButton[i].transform.localPosition = new Vector2( 
					startX + (ConstantValue.COLORBUTTON_INDENT*seqNum),
					30f
				);
			}
		}
				
		idxColorArray = 0;
		setColor( initialColorIdx );
		
		yield return new WaitForSeconds(0.2f);

        // On the first two stages of pack 0 the tutorial starts, and it replays the whole solution
        // as a hint.
        if (CommonData.saveData.currentPack == 0)
        {
			if (CommonData.saveData.currentStage == 0)
			{
				StartCoroutine(showTutorialDialog(0));
			}
			else if (CommonData.saveData.currentStage == 1)
			{
				StartCoroutine(showTutorialDialog(1));
			}
		}

		yield return null;
    }



	/// <summary>
	/// Creates the scene objects for one board cell. A full panel (type 5) becomes one object. Any
	/// other type becomes two objects: the panel with colour idxColorA, and its counter type from
	/// PanelController.getCounterPanelType with idxColorB. Each type selects fixed rotations for
	/// the panel and for its counter.
	/// </summary>
	void loadPanel( bool doAnimation, int x, int y, int panelType, int idxColorA, int idxColorB ) {
		int modelType = 0;
		int counterModelType = 0;
		
		// anglesCounter stays 1x1, so its Length/3 is 0 and loadPanelObject applies no child
		// rotation.
		float[,] anglesCounter = new float[1,1];
		float[,] angles = new float[1,1];
		float[,] anglesTemp = new float[1,1];
		
		int cornerType = getCornerType( x, y );
		
		//modelTypeとangles,全panelTypeで共通

		switch (panelType) {
			case 1:
			switch( cornerType ) {
				case 0:	break;
				case 1:	break;
				case 2:	break;
				case 3:	break;
			}

			// Each row is one Euler rotation, applied in order by loadPanelObject; a 2x3 array
			// means two rotations in turn.
			angles = new float[2,3] {
				{   0.0f,    0.0f, -90.0f},
				{  90.0f,    0.0f,   0.0f}
			};
			modelType = 5;

			anglesTemp = new float[2,3] {
				{   0.0f,    0.0f, 90.0f},
				{  90.0f,    0.0f,  0.0f},
			};
			counterModelType = 5;
			break;

		case 2:
			switch( cornerType ) {
				case 0:	break;
				case 1:	break;
				case 2:	break;
				case 3:	break;
			}

			angles = new float[1,3] {
				{  90.0f,   0.0f,   0.0f},
			};
			modelType = 5;

			anglesTemp = new float[2,3] {
				{   0.0f,  180.0f,   0.0f},
				{ -90.0f,    0.0f,   0.0f}
			};
			counterModelType = 5;
			break;	

		case 3:
			switch( cornerType ) {
				case 0:	break;
				case 1:	break;
				case 2:	break;
				case 3:	break;
			}

			angles = new float[2,3] {
				{   0.0f,    0.0f,  90.0f},
				{  90.0f,    0.0f,   0.0f}
			};
			modelType = 5;

			anglesTemp = new float[2,3] {
				{   0.0f,    0.0f, -90.0f},
				{  90.0f,    0.0f,   0.0f}
			};
			counterModelType = 5;
			break;	

		case 4:
			switch( cornerType ) {
				case 0:	break;
				case 1:	break;
				case 2:	break;
				case 3:	break;
			}

			angles = new float[2,3] {
				{   0.0f,  180.0f,   0.0f},
				{ -90.0f,    0.0f,   0.0f}
			};
			modelType = 5;

			anglesTemp = new float[1,3] {
				{  90.0f,    0.0f,   0.0f},
			};
			counterModelType = 5;
			break;

		case 5:
			switch( cornerType ) {
				case 0:	break;
				case 1:	break;
				case 2:	break;
				case 3:	break;
			}
			angles = new float[1,3] {
				{  90.0f,   0.0f,   0.0f},
			};
			modelType = 0;
			break;
		}
				
		// Both halves share x and y and differ only in panel type, so their keys do not collide in
		// currentPanelMap.
		if ( panelType != 5 ) {	
			loadPanelObject( doAnimation, modelType, panelType            , x, y, idxColorA, angles, anglesCounter );
			loadPanelObject( doAnimation, counterModelType, PanelController.getCounterPanelType( panelType ), x, y, idxColorB, anglesTemp, anglesCounter );
		} else {
			loadPanelObject( doAnimation, modelType, panelType            , x, y, idxColorA, angles, anglesCounter );
		}		
	}

	/// <summary>
	/// Instantiates one panel prefab under the board, rotates it, places it at its grid position,
	/// registers it in currentPanelMap and colours its materials. With doAnimation, material 1
	/// starts at the background colour and material 0 at the panel colour before the opening
	/// animation plays; without it, only material 1 is coloured.
	/// </summary>
	void loadPanelObject( bool doAnimation, int modelType, int panelType, int x, int y, int idxColor, float[,] angles, float[,] angles2 ) {
		

				GameObject ob = Instantiate(panel[modelType+CommonData.animetionType]);//二種類のモデルがモデルタイプごとに生成
				ob.transform.SetParent(GameBoard.transform);
				ob.transform.localScale = new Vector3(ConstantValue.PANEL_SCALE, ConstantValue.PANEL_SCALE, ConstantValue.PANEL_SCALE);
				//子モデルの回転（angles2参照）
				for (int l = 0; l < angles2.Length / 3; l++) {
					// Runs angles2.Length/3 times, once per row of three values; a 1x1 array gives
					// 0, so the loop is skipped.
					ob.transform.GetChild(0).gameObject.transform.GetChild(0).transform.Rotate(angles2[l,0], angles2[l,1], angles2[l,2]);
				}
				//回転数に応じて回転（angles参照）
				for (int k = 0; k < angles.Length / 3; k++) {
					ob.transform.Rotate( angles[k,0], angles[k,1], angles[k,2] );
				}
				//平行移動する計算
				ob.transform.localPosition = new Vector3(
					       -49.5f + ( x * ConstantValue.PANEL_GAP ),
					       -37.0f + ( y * ConstantValue.PANEL_GAP ),
					       0.0f
				);
				
				Renderer [] rend = ob.GetComponentsInChildren<Renderer>();				
				Material[] mat = rend[0].materials;
				
				PanelController pcon = ob.GetComponentInChildren<PanelController>();
				pcon.gameSceneControllerWrapper = gameSceneControllerWrapper;
				// The key layout is x*10000 + y*100 + type, so x 3, y 5, type 2 gives 30502. The
				// object sits at -49.5 + x*PANEL_GAP, -37 + y*PANEL_GAP in board space.
				// Dictionary.Add below throws if the key is already taken, so the old object for a
				// key must be removed first.
				pcon.locationKey = (x*10000)+(y*100)+panelType;
				pcon.modelIndex = modelType+CommonData.animetionType;
				
				pcon.colorIdx = idxColor;
				
				
				currentPanelMap.Add( pcon.locationKey, ob );

				if (doAnimation) {
					// Only panels built during the opening are recorded; devidePanel and
					// rePutPanelObject rebuild panels with doAnimation false.
					if ( GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.OPENING ) {
						initialDevideList.Add( pcon.locationKey );
					}
					mat[1].EnableKeyword ("_EMISSION");
					mat[1].SetColor("_Color", new Color(ConstantValue.BGCOLOR_R, ConstantValue.BGCOLOR_G, ConstantValue.BGCOLOR_B));

					mat[0].EnableKeyword ("_EMISSION");
					mat[0].SetColor("_Color", new Color(colorArray[idxColor].r, colorArray[idxColor].g, colorArray[idxColor].b));//idxColorは同型のペアの色のインデックス
				
					Animation anim = ob.GetComponentInChildren<Animation>();
					anim.Play();

				} else {					
					mat[1].EnableKeyword ("_EMISSION");					
					mat[1].SetColor("_Color", new Color(colorArray[idxColor].r, colorArray[idxColor].g, colorArray[idxColor].b));
				}
	}

	/// <summary>
	/// Returns 0 to 3 for the four board corners and -1 for any other cell.
	/// </summary>
	int getCornerType( int x, int y ) {
		if ( x == 0 && y == 0 ) {
			return 1;
		}
		if ( x == 0 && y == ConstantValue.GAMEBOARD_ROW-1 ) {
			return 0;
		}
		if ( x == ConstantValue.GAMEBOARD_COL-1 && y == ConstantValue.GAMEBOARD_ROW-1 ) {
			return 3;
		}
		if ( x == ConstantValue.GAMEBOARD_COL-1 && y == 0 ) {
			return 2;
		}
		return -1;
	}
	
	/// <summary>
	/// While navigation is on, the restart-animation button is shown and the selected colour's
	/// pointer is hidden.
	/// </summary>
	void naviStart() {
		naviOn = true;
		animRestartBtn.SetActive(true);
		colorButton[idxColorArray].transform.Find("pointer").gameObject.SetActive(false);
	}
	void naviStop() {
		naviOn = false;
		animRestartBtn.SetActive(false);
		colorButton[idxColorArray].transform.Find("pointer").gameObject.SetActive(true);
	}

	/// <summary>
	/// Shakes the board with a 5-unit jump in 0.01 s and an elastic return in 0.5 s. The flag is
	/// cleared after 0.51 s, once both tweens have finished, so a call made during the shake does
	/// nothing.
	/// </summary>
	IEnumerator vibeGameboard() {
		if(gameboardVibing == true) {yield break;}
		gameboardVibing = true;
		float baseX = GameBoard.transform.position.x;
		Sequence seq = DOTween.Sequence();

		seq.Append(GameBoard.transform.DOMoveX(baseX + 5f, 0.01f).SetEase(Ease.Linear));
		seq.Append(GameBoard.transform.DOMoveX(baseX, 0.5f).SetEase(Ease.OutElastic));
		yield return new WaitForSeconds(0.51f);
		gameboardVibing = false;
	}
	/// <summary>
	/// Same shake for one colour button, with a 20-unit jump; while any button shakes, calls for
	/// the others are ignored.
	/// </summary>
	IEnumerator vibeColorBtn(int i) {
		if(colorbuttonVibing == true) {yield break;}
		colorbuttonVibing = true;
		float baseX = colorButton[i].transform.localPosition.x;
		Sequence seq = DOTween.Sequence();
		
		seq.Append(colorButton[i].GetComponent<RectTransform>().DOLocalMoveX(baseX + 20f, 0.01f).SetEase(Ease.Linear));
		seq.Append(colorButton[i].GetComponent<RectTransform>().DOLocalMoveX(baseX, 0.5f).SetEase(Ease.OutElastic));
		yield return new WaitForSeconds(0.51f);
		colorbuttonVibing = false;
	}

	/// <summary>
	/// Flood-fills from the touched panel: every panel reachable through touching sides of the
	/// touched panel's colour gets the selected colour. Touching a panel already in the selected
	/// colour does nothing. Touches stay blocked until the flips and rebuilds finish, and stay
	/// blocked for good once the board is cleared.
	/// </summary>
	public IEnumerator reversePanels( GameObject touchedPanel ) {
	
		PanelController pconRoot = touchedPanel.GetComponentInChildren<PanelController>();
		
		//除外条件
		if (pconRoot.colorIdx == idxColorArray ) {			
			yield break;
		}
		// A player touch ends any hint state, so the next hint restarts the board first.
		if ( GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.TOUCH ) {
			preHint = false;
		}

		animating = true;
		// The colour is captured now, so changing the selection during the waits below cannot
		// alter this step.
		idxReversingColor = idxColorArray;
		GameSceneControllerWrapper.canTouchPanel = false;



		// Player touches and hint replays count as steps and open a new history entry, which
		// reverseEachPanel and rePutPanelObject then write into.
		if ( GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.TOUCH ||
			GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.HINT_2
		) {
			historyDevideLists.Add (new List<int>());
			historyColorMaps.Add (new Dictionary<int, int>());
			stepCount++;
			stepCountLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}", stepCount);
			
			// Stars drop once the steps exceed numHint. With numHint 5, step 6 gives 6-5 > 0 and 3
			// stars become 2; step 7 gives 2 > 1 and 2 become 1. The stars == 2 test comes first,
			// so one step removes at most one star, and stars never go below 1.
			if ( stars == 2 && stepCount - numHint > 1 ) {
				starMark[1].SetActive(false);
				stars--;
			} else if ( stars == 3 && stepCount - numHint > 0 ) {
				starMark[0].SetActive(false);
				stars--;
			}
		}

		// rootに対し　上下左右に伸びています ひとつのオブジェクト、radiusを変数としているからDFSではだめ　BFS
		Queue<GameObject> queue = new Queue<GameObject>();
		// searchDirection 4 matches none of the direction codes 0 to 3, so the root searches every
		// side its shape touches. Neighbours are matched against the root's original colour,
		// destinationColor, not against the colour being applied.
		pconRoot.searchDirection = 4;
		pconRoot.distance = 0;
		Color destinationColor = colorArray[pconRoot.colorIdx];		
		queue.Enqueue (touchedPanel);
		int preDistance = 0;
		int reverseCount = 0;
		// The loop is capped at 10000 iterations. A panel is never processed twice:
		// reverseEachPanel sets its colorIdx to the new colour before its first yield, so
		// getNeighborPanel no longer matches it, and queue.Contains stops duplicates that are
		// still waiting.
		for ( int i = 0; i < 10000; i++ ) {
			if ( queue.Count == 0 ) {
				break;
			}
			GameObject eachPanelObject = queue.Dequeue ();
			
			PanelController pcon = eachPanelObject.GetComponentInChildren<PanelController>();
			
			StartCoroutine( reverseEachPanel( eachPanelObject, idxReversingColor ) );
			
			preDistance = pcon.distance;
			reverseCount++;

			//その色で下記で定義する子供をリストで定義
			List<GameObject> children = getPanelChildren( eachPanelObject, destinationColor );

			// 幅優先探索
			for ( int j = 0; j < children.Count; j++ ) {
				if ( queue.Contains( children[j] )) {
					continue;
				}
				queue.Enqueue( children[j] );
			}
		}
		// 0.54 s outlasts the 0.52 s delay in rePutPanelObject, so every flipped panel has been
		// rebuilt or merged before the board is checked.
		yield return new WaitForSeconds(0.54f);//待機処理
		//同じ色の一枚パネルの数を数える
		int scount = 0;
		// Clear condition: the number of full panels (type 5) in the applied colour equals the
		// cell count, meaning every cell is merged and has that colour.
		foreach( var item in currentPanelMap ){
			PanelController pcon = item.Value.GetComponentInChildren<PanelController>();
			if ( pcon.colorIdx == idxReversingColor && pcon.locationKey % 100 == 5 ) {
				scount++;
			}
		}
		if ( scount == ConstantValue.GAMEBOARD_ROW * ConstantValue.GAMEBOARD_COL ) {
			StartCoroutine(doClear());
			yield break;
		}

		GameSceneControllerWrapper.canTouchPanel = true;
		animating = false;
		
		yield return null;
	}

	/// <summary>
	/// Flips one panel to idxColor. It records the old colour in the latest history entry for
	/// counted steps, sets material 0 to the new colour and material 1 to the old one, plays the
	/// flip animation and schedules rePutPanelObject. undo and reStart also call it to restore
	/// colours.
	/// </summary>
	IEnumerator reverseEachPanel( GameObject eachPanel, int idxColor ) {

		PanelController pcon = eachPanel.GetComponentInChildren<PanelController>();

		Renderer[] rends = eachPanel.GetComponentsInChildren<Renderer> ();
		Material[] mats = rends [0].materials;

		//人が色塗りしたとき
		if ( GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.TOUCH ||
		     GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.HINT_2
		) {
			// This needs reversePanels to have added an entry for the step already; the old colour
			// is read before colorIdx is overwritten below.
			Dictionary<int, int> historyPConLatest = historyColorMaps[historyColorMaps.Count-1];
			historyPConLatest[ pcon.locationKey ] = pcon.colorIdx ;
		}
		
		mats [0].EnableKeyword("_EMISSION");
		mats [0].SetColor("_Color", colorArray[idxColor]);
		mats [1].EnableKeyword("_EMISSION");
		mats[1].SetColor("_Color", colorArray[pcon.colorIdx]);
		
		// This assignment runs before the coroutine's first yield, which stops the breadth-first
		// search in reversePanels from reaching this panel again.
		pcon.colorIdx = idxColor;
		
		//目的の色のパネルを捲るアニメーションを再生
		Animation anim1 = eachPanel.GetComponentInParent<Animation>();
		// rePutPanelObject waits 0.52 s, about the length of the flip, before replacing the
		// object.
		anim1.Play();
		//0.5秒でオブジェクトを変える
		StartCoroutine( rePutPanelObject( eachPanel, pcon.locationKey, idxColor ));

		yield return null;
	}
	/// <summary>
	/// Reverts the last counted step. It first re-splits the full panels merged in that step, so
	/// the half-panel keys in its colour map exist again. It then flips each recorded panel back to
	/// its old colour, drops the step's history entries and restores a star if the step count is
	/// back within range.
	/// </summary>
	public IEnumerator undo() {
		if ( stepCount <= 0 ) {
			yield break;
		}
		preHint = false;
		naviStop();
		GameSceneControllerWrapper.canTouchPanel = false;

		List<int> historyDevideList = historyDevideLists[stepCount-1];
		// The list holds key and counter pairs, so only the first key of each pair is used;
		// devidePanel rebuilds both halves from it. A key that is still present means the cell is
		// not merged, so it is skipped.
		for ( int i = 0; i < historyDevideList.Count-1; i+=2 ) {
			int devidingPanelKey = historyDevideList[i];
			if ( currentPanelMap.ContainsKey( devidingPanelKey )) {
				continue;
			}
			devidePanel( devidingPanelKey );
		}
		
		Dictionary<int, int> historyColorMap = historyColorMaps[stepCount-1];
		foreach( var item in historyColorMap ) {
			PanelController pcon = currentPanelMap[item.Key].GetComponentInChildren<PanelController>();
			StartCoroutine(reverseEachPanel( currentPanelMap[item.Key].transform.GetChild(0).transform.GetChild(0).gameObject, item.Value ));
			pcon.colorIdx = item.Value;
		}
		
		historyDevideLists.RemoveAt(stepCount-1);
		historyColorMaps.RemoveAt(stepCount-1);
		
		stepCount--;
		stepCountLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}", stepCount);
		
		// Mirrors the star loss in reversePanels: with numHint 5, going back to step 6 turns 1
		// star into 2, and going back to step 5 turns 2 into 3.
		if ( stars == 2 && stepCount - numHint <= 0 ) {
			starMark[0].SetActive(true);
			stars++;
		} else if ( stars == 1 && stepCount - numHint <= 1 ) {
			starMark[1].SetActive(true);
			stars++;
		}
		
		yield return new WaitForSeconds(0.9f);
		
		GameSceneControllerWrapper.canTouchPanel = true;
		
		yield return null;		
	}
	
	/// <summary>
	/// Returns the board to its loaded state. It splits every initial panel that has been merged,
	/// applies the colours stored by prePlay, selects the initial colour and clears all history,
	/// steps and stars. It does nothing while no step has been made.
	/// </summary>
	public IEnumerator reStart() {
		if ( stepCount <= 0 ) {
			yield break;
		}
		naviStop();
		GameSceneControllerWrapper.canTouchPanel = false;
		
		for ( int i = 0; i < initialDevideList.Count; i++ ) {
			int devidingPanelKey = initialDevideList[i];
			// Once the first key of a half pair has been rebuilt by devidePanel, its counter key
			// is present and is skipped.
			if ( currentPanelMap.ContainsKey( devidingPanelKey )) {
				continue;
			}
			devidePanel( devidingPanelKey );
		}
		
		foreach( var item in initialColorMap ) {
			PanelController pcon = currentPanelMap[item.Key].GetComponentInChildren<PanelController>();
			StartCoroutine(reverseEachPanel( currentPanelMap[item.Key].transform.GetChild(0).transform.GetChild(0).gameObject, item.Value ));
			pcon.colorIdx = item.Value;
		}
		
		setColor( initialColorIdx );

		historyColorMaps.Clear();
		historyDevideLists.Clear();

		stepCount = 0;
		stepCountLabel.GetComponent<TMPro.TextMeshProUGUI>().SetText("{0}", stepCount);
		stars = 3;
		for ( int i = 0; i < starMark.Length; i++ ) {
			starMark[i].SetActive(true);
		}
		yield return new WaitForSeconds(0.6f);
		
		GameSceneControllerWrapper.canTouchPanel = true;

		yield return null;
	}

	/// <summary>
	/// Wired to the focus hand's button; releases the wait loops in hint.
	/// </summary>
	public void pushFocusButton(){
		loopStopper = false;
	}

	/// <summary>
	/// Alternates the handA and handB images every 0.7 s on whichever hand is active, checking the
	/// board hand first, and stops once navigation ends or that hand is hidden.
	/// </summary>
	IEnumerator animFinger(){
		float tm = 0.7f;

		GameObject hand;

		if ( focusHand2D.activeSelf == true ) {
			hand = focusHand2D;
		} else if ( focusHand.activeSelf == true ) {
			hand = focusHand;
		} else {
			yield break;
		}

		GameObject A = hand.transform.Find("handA").gameObject;
		GameObject B = hand.transform.Find("handB").gameObject;
		while ( GameSceneControllerWrapper.navigating == true && hand.activeSelf == true ) {
			A.SetActive(true);
			B.SetActive(false);
			yield return new WaitForSeconds(tm);
			if(hand.activeSelf == false || GameSceneControllerWrapper.navigating == false)break;
			A.SetActive(false);
			B.SetActive(true);
			yield return new WaitForSeconds(tm);
		}
	}

	/// <summary>
	/// Replays solution moves 0 through idxHintArray. For each move it points first at the colour
	/// button and then at the panel, waits for a press each time, then performs the move through
	/// reversePanels as a counted step. After a full run idxHintArray grows by one, so each hint
	/// shows one more move.
	/// </summary>
	public IEnumerator hint() {
		GameSceneControllerWrapper.canTouchPanelLarge = false;
		GameSceneControllerWrapper.canTouchPanel = false;
		GameSceneControllerWrapper.navigating = true;
		
		int startIdx = 0;
		
		// If steps were made since the last hint, the board is restarted under HINT_1 status, so
		// the restoring flips are not written to history, and 1.2 s covers the 0.6 s wait in
		// reStart. If the board still holds the last hint's state, only the move at idxHintArray
		// is replayed.
		if ( stepCount > 0 ) {
			if(preHint == false){
				GameSceneControllerWrapper.operationStatus = (int)GameSceneControllerWrapper.OPERATION_STATUS.HINT_1;
				StartCoroutine(reStart());
				yield return new WaitForSeconds(1.2f);
			}else{
				startIdx = idxHintArray;
			}
		}
		preHint = true;
		// HINT_2 makes the moves below count as steps and be recorded like touches.
		GameSceneControllerWrapper.operationStatus = (int)GameSceneControllerWrapper.OPERATION_STATUS.HINT_2;
		GameObject touchPanel;
		GameObject hintTarget;
		for ( int i = startIdx; i < idxHintArray+1; i++ ) {
			int key = hintList[i].locationKey;
			// A half-panel hint target may have been merged into a full panel; if so, the key
			// falls back to type 5 in the same cell.
			if ( !currentPanelMap.ContainsKey( key ) ) {
				int key2 = PanelController.makeLocationKey( key/10000, (key%10000)/100, 5 );
				hintList[i].locationKey = key2;
				key = key2;
			}
			int key4use = 0;
			// Tries up to three panel types from PanelController.hintPanelTypes for the hint's
			// type and keeps the first key present on the board; if none is present, the third
			// candidate is used.
			for ( int j = 0; j < 3; j++ ) {
				key4use = PanelController.makeLocationKey( key/10000, (key%10000)/100, PanelController.hintPanelTypes[ key%100 -1, j ] );
				if ( currentPanelMap.ContainsKey( key4use ) ) {
					break;
				}
			}
			
			focusGameboard.SetActive (false);
			focusBack.transform.SetParent(colorButtonBase.transform);
			focusBack.transform.localScale = Vector3.one;
			focusBack.SetActive(true);
			focusBack.transform.localPosition = colorButton[hintList[i].colorIdx].transform.localPosition;
			
			focusHand.transform.SetParent(colorButtonBase.transform);
			focusHand.transform.localScale = Vector3.one;
			focusHand.SetActive (true);
			focusHand.transform.localPosition = colorButton[hintList[i].colorIdx].transform.localPosition;
			
			focusHand.GetComponent<Button>().onClick.RemoveAllListeners ();
			focusHand.GetComponent<Button>().onClick.AddListener (() => pushFocusButton());
			StartCoroutine(animFinger());
			
			// Polls every 0.01 s until pushFocusButton clears loopStopper.
			loopStopper = true;
			while (loopStopper == true) {
				yield return new WaitForSeconds (0.01f);
			}
			focusHand.SetActive(false);
			focusBack.SetActive(false);
			
			for ( int j = 0; j < colorButton.Length; j++ ) {
				if ( j == hintList[i].colorIdx ) {
					colorButton[j].transform.Find("pointer").gameObject.SetActive(true);
				} else {
					colorButton[j].transform.Find("pointer").gameObject.SetActive(false);
				}
			}
			
			touchPanel = currentPanelMap[key4use].transform.GetChild(0).transform.GetChild(0).gameObject;
			hintTarget = currentPanelMap[key4use];
			
			// The hint colour is selected directly rather than through setColor, which would only
			// shake the button while navigation is on.
			idxColorArray = hintList[i].colorIdx;

			focusHand2D.transform.SetParent(GameBoard.transform);
			focusHand2D.transform.localScale = Vector3.one;
			focusHand2D.SetActive (true);
			focusHand2D.transform.localPosition = new Vector3(
				   hintTarget.transform.localPosition.x,
				   hintTarget.transform.localPosition.y, -3.0f);

			StartCoroutine(animFinger());

			loopStopper = true;
			while (loopStopper == true) {
				yield return new WaitForSeconds (0.01f);
			}
			focusGameboard.transform.position = new Vector3(focusGameboard.transform.position.x, GameBoard.transform.position.y - 29.2f, focusGameboard.transform.position.z);
			focusGameboard.SetActive (true);
			focusHand2D.SetActive (false);

			StartCoroutine(reversePanels( touchPanel ));
			
			// After the last move only 1.0 s passes before navigation ends; between moves, 1.2 s
			// leaves room for the 0.54 s wait in reversePanels.
			if ( i == (idxHintArray) ) {
				yield return new WaitForSeconds(1.0f);
			}else{
				yield return new WaitForSeconds(1.2f);
			}
			
		}
		focusGameboard.SetActive (false);
		idxHintArray++;
		GameSceneControllerWrapper.navigating = false;
		GameSceneControllerWrapper.canTouchPanel = true;
		GameSceneControllerWrapper.canTouchPanelLarge = true;
	}

	/// <summary>
	/// Splits a merged full panel back into two halves. locationKey names one half, and the full
	/// panel's key is built from it with type 5. Both halves are rebuilt without animation in the
	/// full panel's colour, and then the full panel is removed. The halves' keys differ from the
	/// full key, so adding them before the removal does not clash.
	/// </summary>
	void devidePanel( int locationKey ) {
		int keyMainPanel = PanelController.makeLocationKey( locationKey/10000, (locationKey%10000)/100, 5 );
		GameObject removeObject = currentPanelMap[ keyMainPanel ];
		PanelController con = removeObject.GetComponentInChildren<PanelController>();
		
		loadPanel( false, locationKey/10000, (locationKey%10000)/100, locationKey%100, con.colorIdx, con.colorIdx );
		currentPanelMap.Remove ( keyMainPanel );
		Destroy( removeObject );
	}

	/// <summary>
	/// Runs 0.52 s after a flip and replaces the flipped object with a newly built static one. A
	/// full panel is simply rebuilt. For a half whose counter half now has the same colour, both
	/// halves are removed and one full panel is built in their place; for example, painting colour
	/// 2 next to a counter half already in colour 2 leaves one full panel of colour 2. Otherwise
	/// only this half is rebuilt. If this half's colour is no longer idxColor, nothing is rebuilt.
	/// </summary>
	IEnumerator rePutPanelObject( GameObject putGo, int key/*locationKey*/, int idxColor ) {
		yield return new WaitForSeconds(0.52f);
		
		GameObject prePanel = currentPanelMap[ key ];
		PanelController prePCon = prePanel.GetComponentInChildren<PanelController>();
		int modelType = prePCon.modelIndex - CommonData.animetionType;
		
		int panelType = key%100;
		int x = key/10000;
		int y = (key%10000)/100;
		
		if ( panelType == 5 ) {
			currentPanelMap.Remove( key );
			Destroy(prePanel);
		} else {
			int counterType = PanelController.getCounterPanelType( panelType );
			int counterKey = (x*10000)+(y*100)+counterType;
			GameObject counterPanel = currentPanelMap[ counterKey ];
			PanelController counterPCon = counterPanel.transform.GetChild(0).GetComponentInChildren<PanelController>();

			if ( counterPCon.colorIdx == prePCon.colorIdx ) {
				if( counterPCon.colorIdx != idxColor || prePCon.colorIdx != idxColor ) {
					yield break;
				} else {
					if ( GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.TOUCH ||
				     	GameSceneControllerWrapper.operationStatus == (int)GameSceneControllerWrapper.OPERATION_STATUS.HINT_2
					) {
						// Stored as key then counter key, the pair layout that undo reads two
						// entries at a time.
						List<int> historyDevideLatest = historyDevideLists[stepCount-1];
						historyDevideLatest.Add( key );
						historyDevideLatest.Add( counterKey );
					}

					currentPanelMap.Remove(key);
					currentPanelMap.Remove(counterKey);
					Destroy(prePanel);
					Destroy(counterPanel);
					// From here the rebuild uses the full-panel type, so loadPanelObject registers
					// the cell's type 5 key.
					panelType = 5;
				}
			} else {
				if ( prePCon.colorIdx != idxColor ) {
					yield break;
				} else {
					currentPanelMap.Remove(key);
					Destroy(prePanel);
				}
			}

		}
		
		int cornerType = getCornerType( x, y );
		float[,] anglesPattern0 = new float[1,1];
		float[,] anglesPatternA = new float[1,1];
		int modelTypeA = 0;
		
		switch (panelType) {
			case 1:
				switch( cornerType ) {
					case 0:	break;
					case 1:	break;
					case 2:	break;
					case 3:	break;
				}

				anglesPatternA = new float[2,3] {
					{   0.0f,    0.0f, -90.0f},
					{  90.0f,    0.0f,   0.0f}
				};
				modelTypeA = 5;

				break;

		case 2:
				switch( cornerType ) {
					case 0:	break;
					case 1:	break;
					case 2:	break;
					case 3:	break;
				}

				anglesPatternA = new float[1,3] {
					{    90.0f,  0.0f,   0.0f},
				};
				modelTypeA = 5;
	
				break;	
	
			case 3:
				switch( cornerType ) {
					case 0:	break;
					case 1:	break;
					case 2:	break;
					case 3:	break;
				}

				anglesPatternA = new float[2,3] {
					{   0.0f,    0.0f,  90.0f},
					{  90.0f,    0.0f,   0.0f}
				};
				modelTypeA = 5;
	
				break;	
	
			case 4:
				switch( cornerType ) {
					case 0:	break;
					case 1:	break;
					case 2:	break;
					case 3:	break;
				}

				anglesPatternA = new float[2,3] {
					{   0.0f,  180.0f,   0.0f},
					{ -90.0f,    0.0f,   0.0f}
				};
				modelTypeA = 5;
				break;

		case 5:
			switch( cornerType ) {
			    case 0: break;
				case 1: break;
				case 2: break;
				case 3: break;
			}
			anglesPatternA = new float[1,3] {
					{  90.0f,   0.0f,   0.0f},
			};
			modelTypeA = 0;
			
			break;
		}
		
		// Rebuilt with doAnimation false, so only material 1 is coloured and the key is not added
		// to initialDevideList.
		loadPanelObject( false, modelTypeA , panelType, x, y, prePCon.colorIdx, anglesPatternA, anglesPattern0 );
		yield return null;
	}

	
	/// <summary>
	/// Lists the neighbours of a panel that have destColor, through the sides its type touches:
	/// type 1 top and left, 2 bottom and left, 3 bottom and right, 4 top and right, and 5 to 8 all
	/// four. A side is skipped at the board edge, or when it is the side the panel was reached
	/// from, as recorded in searchDirection.
	/// </summary>
	List<GameObject> getPanelChildren( GameObject parent, Color destColor ) {
		
		List<GameObject> children = new List<GameObject>();

		PanelController pcon = parent.GetComponentInChildren<PanelController>();
		int x = pcon.locationKey/10000;
		int y = (pcon.locationKey%10000)/100;
		int panelType = pcon.locationKey%100;
		
		int searchDirection = pcon.searchDirection;
		switch (panelType) {
			case 1:

				if ( y < ConstantValue.GAMEBOARD_ROW-1 && searchDirection != 1) {
					GameObject targetUp = getTopPanel( x, y, destColor, pcon.distance );
					if ( targetUp != null ) {
						children.Add( targetUp );
					}
				}
				if ( x > 0 && searchDirection != 3 ) {
					GameObject targetLeft = getLeftPanel( x, y, destColor, pcon.distance );
					if ( targetLeft != null ) {
						children.Add( targetLeft );
					}
				}
				break;

			case 2:
				if ( y > 0 && searchDirection != 0 ) {
					GameObject target = getBottomPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				if ( x > 0 && searchDirection != 3 ) {
					GameObject target = getLeftPanel(x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				break;

			case 3://downRight
				if ( y > 0 && searchDirection != 0 ) {
					GameObject target = getBottomPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				if ( x < ConstantValue.GAMEBOARD_COL-1 && searchDirection != 2 ) {
					GameObject target = getRightPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				break;

			case 4://upRight

				if ( y < ConstantValue.GAMEBOARD_ROW-1 && searchDirection != 1 ) {
					GameObject target = getTopPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				if ( x < ConstantValue.GAMEBOARD_COL-1 && searchDirection != 2 ) {
					GameObject target = getRightPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}

				break;

			case 5:
			case 6:
			case 7:
			case 8:
				if ( y > 0 && searchDirection != 0 ) {
					GameObject target = getBottomPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				if ( y < ConstantValue.GAMEBOARD_ROW-1 && searchDirection != 1 ) {
					GameObject target = getTopPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				if ( x > 0 && searchDirection != 3 ) {
					GameObject target = getLeftPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				if ( x < ConstantValue.GAMEBOARD_COL-1 && searchDirection != 2 ) {
					GameObject target = getRightPanel( x, y, destColor, pcon.distance );
					if ( target != null ) {
						children.Add( target );
					}
				}
				break;
		}
		return children;
	}
	/// <summary>
	/// Looks in the cell to the left for a piece touching its right side, types 3, 4 or 5 in that
	/// order, and returns the first one found if it has destColor. Direction code 2 marks the
	/// neighbour as reached from the right, so it will not search right again.
	/// </summary>
	GameObject getLeftPanel(int x, int y, Color color, int parentDistance) {
		int neighborKeyBase = ((x-1)*10000)+(y*100);
		int neighborKey;
		neighborKey = neighborKeyBase + 3;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 2 );
		}
		neighborKey = neighborKeyBase + 4;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 2 );
		}
		neighborKey = neighborKeyBase + 5;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 2 );
		}
		return null;
	}
	/// <summary>
	/// Looks in the cell to the right for types 1, 2 or 5; code 3 stops the neighbour from
	/// searching left.
	/// </summary>
	GameObject getRightPanel(int x, int y, Color color, int parentDistance) {
		int neighborKeyBase = ((x+1)*10000)+(y*100);
		int neighborKey;
		neighborKey = neighborKeyBase + 1;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 3 );
		}
		neighborKey = neighborKeyBase + 2;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 3 );
		}
		neighborKey = neighborKeyBase + 5;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 3 );
		}
		return null;

	}
	/// <summary>
	/// Looks in the cell below for types 1, 4 or 5; code 1 stops the neighbour from searching up.
	/// </summary>
	GameObject getBottomPanel(int x, int y, Color color, int parentDistance) {
		int neighborKeyBase = (x*10000)+((y-1)*100);
		int neighborKey;
		neighborKey = neighborKeyBase + 1;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 1 );
		}
		neighborKey = neighborKeyBase + 4;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 1 );
		}
		neighborKey = neighborKeyBase + 5;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 1 );
		}
		return null;
	}
	/// <summary>
	/// Looks in the cell above for types 2, 3 or 5; code 0 stops the neighbour from searching down.
	/// </summary>
	GameObject getTopPanel(int x, int y, Color color, int parentDistance) {
		int neighborKeyBase = (x*10000)+((y+1)*100);
		int neighborKey;
		neighborKey = neighborKeyBase + 2;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 0 );
		}
		neighborKey = neighborKeyBase + 3;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 0 );
		}
		neighborKey = neighborKeyBase + 5;
		if ( currentPanelMap.ContainsKey(neighborKey) ) {
			return getNeighborPanel( neighborKey, color, parentDistance, 0 );
		}
		return null;
	}
	/// <summary>
	/// Returns the neighbour's Animation child when its colour equals the given colour exactly, and
	/// only then writes the arrival direction and distance into its PanelController; otherwise it
	/// returns null and leaves the neighbour untouched.
	/// </summary>
	GameObject getNeighborPanel(  int neighborKey, Color color, int parentDistance, int direction ){
		
		GameObject target = currentPanelMap[neighborKey];
		PanelController neighborCon = target.transform.Find("Animation").gameObject.GetComponentInChildren<PanelController>();
		if ( color.Equals( colorArray[neighborCon.colorIdx] ) ) {
			neighborCon.searchDirection = direction;
			neighborCon.distance = parentDistance+1;
			
			return target.transform.Find("Animation").gameObject;
		}
        
		return null;
	}
	
	/// <summary>
	/// Selects colour idx and shows the pointer under that button only; while navigation is on, it
	/// shakes the button and keeps the current selection.
	/// </summary>
	public void setColor( int idx ) {
		if ( naviOn ) {
			StartCoroutine(vibeColorBtn(idx));
			return;
		}
		idxColorArray = idx;
		for ( int i = 0; i < numColor; i++ ) {
			if ( i == idx ) {
				//タッチした色の下に三角を表示
				colorButton[i].transform.Find("pointer").gameObject.SetActive(true);
			} else {
				colorButton[i].transform.Find("pointer").gameObject.SetActive(false);
			} 
		}
	}


	/// <summary>
	/// Starts the clear sequence. It hides the header, tutorial text and board overlay, places the
	/// next button below the screen showing its next image and slides the UI buttons away. It then
	/// logs the clear with the day, the stage name and the seconds since
	/// GameSceneControllerWrapper.startTime before calling doSuccess.
	/// </summary>
	IEnumerator doClear() {
		header.SetActive(false);
		tutorialMessage.SetActive(false);
		focusGameboard.SetActive(false);

		nextButton.transform.Find("imageNext").gameObject.SetActive(true);
        nextButton.transform.Find("imageRestart").gameObject.SetActive(false);

        nextButton.transform.localPosition = new Vector3(0f, -1700f, 0f);
        nextButton.SetActive(true);		
		
		
		uiButtons.transform.DOLocalMoveY(-1400f, 0.4f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(0.3f);


		System.TimeSpan diff = DateTime.Now - GameSceneControllerWrapper.startTime;
		// Seconds are truncated, so 75.8 s is logged as 75.
		int sec = (int)diff.TotalSeconds;
		var param = new AnalyticsParameter[3];
		param[0] = new AnalyticsParameter (ConstantValue.FBPARAM_DAY,  "" + CommonData.day);
		string stage = ConstantValue.PACKNAMES[CommonData.saveData.currentPack] + CommonData.saveData.currentStage;
		param[1] = new AnalyticsParameter (ConstantValue.FBPARAM_STAGE,  stage);
		param[2] = new AnalyticsParameter (ConstantValue.FBPARAM_TIME,  sec);
		AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_CLEARSTAGE, param);

		doSuccess();
	}
	
	/// <summary>
	/// Sets the confetti by stars: 1 star disables all four emitters, 2 stars enable the green and
	/// yellow ones at rate 7, and 3 or more enable all four at rate 20. Writing through the
	/// emission modules changes the particle systems themselves.
	/// </summary>
	void showConfetti() {
		ParticleSystem.EmissionModule emitera = confetti.transform.Find("Green").GetComponent<ParticleSystem>().emission;
		ParticleSystem.EmissionModule emiterb = confetti.transform.Find("Blue").GetComponent<ParticleSystem>().emission;
		ParticleSystem.EmissionModule emiterc = confetti.transform.Find("Red").GetComponent<ParticleSystem>().emission;
		ParticleSystem.EmissionModule emiterd = confetti.transform.Find("Yellow").GetComponent<ParticleSystem>().emission;
		switch ( stars ) {
			case 1:
				emitera.enabled = false;
				emiterb.enabled = false;
				emiterc.enabled = false;
				emiterd.enabled = false;
				emitera.rateOverTime = new ParticleSystem.MinMaxCurve(  1 );
				emiterb.rateOverTime = new ParticleSystem.MinMaxCurve(  1 );
				emiterc.rateOverTime = new ParticleSystem.MinMaxCurve(  1 );
				emiterd.rateOverTime = new ParticleSystem.MinMaxCurve(  1 );
				
				break;
			case 2:
				emitera.enabled = true;
				emiterb.enabled = false;
				emiterc.enabled = false;
				emiterd.enabled = true;
				emitera.rateOverTime = new ParticleSystem.MinMaxCurve(  7 );
				emiterb.rateOverTime = new ParticleSystem.MinMaxCurve(  7 );
				emiterc.rateOverTime = new ParticleSystem.MinMaxCurve(  7 );
				emiterd.rateOverTime = new ParticleSystem.MinMaxCurve(  7 );
				
				break;
			case 3:
			default:
				emitera.enabled = true;
				emiterb.enabled = true;
				emiterc.enabled = true;
				emiterd.enabled = true;
				emitera.rateOverTime = new ParticleSystem.MinMaxCurve(  20 );
				emiterb.rateOverTime = new ParticleSystem.MinMaxCurve(  20 );
				emiterc.rateOverTime = new ParticleSystem.MinMaxCurve(  20 );
				emiterd.rateOverTime = new ParticleSystem.MinMaxCurve(  20 );
				break;
		}
		confetti.SetActive(true);
	}	
	
	/// <summary>
	/// Updates the save data for the cleared stage, decides which dialogs follow, starts the
	/// success animation and saves.
	/// </summary>
	public void doSuccess() {

		showHintdialog = false;
		showReviewdialog = false;

		if(CommonData.saveData.currentPack == 0)
        {
			if (CommonData.saveData.currentStage == 0 || CommonData.saveData.currentStage == 1)
			{
				//下のボタンと被っていたので各オブジェクトを上げてます
				confetti.transform.position = new Vector3(confetti.transform.position.x, confetti.transform.position.y + 31f, confetti.transform.position.z);
			}
		}

		//紙吹雪量を決める
		showConfetti();

		// Counted before the current stage is marked cleared, so NUM_STAGE-1 means every other
		// stage of the pack was already cleared.
		int numClearedStage = 0;
		for(int i=0; i < ConstantValue.NUM_STAGE; i++ ) {
			if( CommonData.saveData.stageCleared[CommonData.saveData.currentPack,i] ) {
				numClearedStage++; 
			}
		}

		// Pack completion and the hint dialog happen only on a stage's first clear.
		if ( !CommonData.saveData.stageCleared[ CommonData.saveData.currentPack,CommonData.saveData.currentStage ] ) {
			//クリアしてなかったら

			if ( numClearedStage == ConstantValue.NUM_STAGE-1 ) {
				//ステージを全クリアしていたら
				CommonData.saveData.packCompleted[CommonData.saveData.currentPack] = true;
				//パック完成フラグを立てる
			}

			//ヒントダイアログ表示
			int numHintStage = CommonData.saveData.currentStage + 1;
			// HINT_STAGES is compared with the 1-based stage number.
			for ( int i = 0; i < ConstantValue.HINT_STAGES.Length; i++ ) {
				if ( numHintStage == ConstantValue.HINT_STAGES[i] ) {
					showHintdialog = true;
					break;
				}
			}
			
		}
		CommonData.saveData.stageCleared[ CommonData.saveData.currentPack,CommonData.saveData.currentStage ] = true;

		// Keeps the best result; a replay with fewer stars does not lower it.
		if ( stars > CommonData.saveData.stageStars[ CommonData.saveData.currentPack,CommonData.saveData.currentStage ] ) {
			CommonData.saveData.stageStars[ CommonData.saveData.currentPack,CommonData.saveData.currentStage ] = stars;
		}
		
		// Unlocks the next two stages, stopping at the last stage of the pack; from NUM_STAGE-2,
		// only the final stage is unlocked.
		for(int i=1; i<=2; i++ ) {
			if ( CommonData.saveData.currentStage + i > ConstantValue.NUM_STAGE-1 ) {
				break;
			}
			CommonData.saveData.stageLocked[ CommonData.saveData.currentPack,CommonData.saveData.currentStage + i ] = false;
		}
		
		txtClearStage.GetComponent<TMPro.TextMeshProUGUI>().SetText( "Stage "+(CommonData.saveData.currentStage+1));

		// The review dialog is offered after the stage at index 9 of the first pack, until
		// reviewed is set.
		if(!CommonData.saveData.reviewed && CommonData.saveData.currentPack == 0 && CommonData.saveData.currentStage == 9){
			showReviewdialog = true;
		}
		
		//クリアアニメーション開始
		StartCoroutine(doSuccessAnimation());
		CommonData.Save();
	}

	/// <summary>
	/// Shows the clear text for the star count; TEXT_CLEAR[stars-1] needs stars from 1 to 3. It
	/// fades in the stage title in ten alpha steps of 0.1, each lasting at least one frame, reveals
	/// lost stars before earned ones 0.2 s apart, then slides the next button into view.
	/// </summary>
	IEnumerator doSuccessAnimation() {
		
		animCongraturations.transform.Find("Text_SuccessTextFlash").GetComponent<TextMeshProUGUI>().text = ConstantValue.TEXT_CLEAR[stars-1];
		animCongraturations.transform.Find("Text_SuccessTextSclae").GetComponent<TextMeshProUGUI>().text = ConstantValue.TEXT_CLEAR[stars-1];
		animCongraturations.SetActive(true);		
		
		yield return new WaitForSeconds(0.4f);
		
		Color color = txtClearStage.GetComponent<TextMeshProUGUI>().color;
		txtClearStage.GetComponent<TextMeshProUGUI>().color = new Color(color.r,color.g,color.b,0);
		txtClearStage.SetActive(true);
		float deg = 0.1f;
		float alpha = 0f;
		for(int i=1; i<=10; i++){
			yield return new WaitForSeconds(0.001f);
			alpha = deg * i;
			txtClearStage.GetComponent<TextMeshProUGUI>().color = new Color(color.r,color.g,color.b,alpha);
		}

		// Lost stars fill the left slots: with 2 stars, slot 0 shows a lost star and slots 1 and 2
		// show earned ones.
		switch ( stars ) {
			case 1:
				starLost[0].SetActive(true);
				yield return new WaitForSeconds(0.2f);
				starLost[1].SetActive(true);
				yield return new WaitForSeconds(0.2f);
				starGot [2].SetActive(true);
				break;
			case 2:
				starLost[0].SetActive(true);
				yield return new WaitForSeconds(0.2f);
				starGot [1].SetActive(true);
				yield return new WaitForSeconds(0.2f);
				starGot [2].SetActive(true);
				break;
			case 3:
				starGot [0].SetActive(true);
				yield return new WaitForSeconds(0.2f);
				starGot [1].SetActive(true);
				yield return new WaitForSeconds(0.2f);
				starGot [2].SetActive(true);
				break;
		}
		
		for(int i=1; i<=3; i++){
			yield return new WaitForSeconds(0.001f);
		}
		
		nextButton.transform.DOLocalMoveY(-565f, 0.3f).SetEase(Ease.OutExpo);
		
		yield return null;
	}
	
	/// <summary>
	/// Moves to the next stage. After the last stage of a pack it moves to stage 0 of the next
	/// pack, and after the last stage of the last pack it loads the Pack scene. The new position is
	/// not saved here.
	/// </summary>
	public void loadGameScene() {
		if ( CommonData.saveData.currentStage >= ConstantValue.NUM_STAGE-1 ) {
			if ( CommonData.saveData.currentPack >= ConstantValue.NUM_PACK-1 ) {
				SceneManager.LoadScene("Pack");
			} else {
				CommonData.saveData.currentPack = CommonData.saveData.currentPack + 1;
				CommonData.saveData.currentStage = 0;
				SceneManager.LoadScene("Game");
			}
		} else {
			CommonData.saveData.currentStage = CommonData.saveData.currentStage + 1;
			SceneManager.LoadScene("Game");
		}
	}

	/// <summary>
	/// Builds the review dialog under the canvas, wires its buttons to the wrapper and fills its
	/// texts from localization. It slides the dialog down from 1900 to 0 in 0.8 s and fades the
	/// shade in over twenty steps of 5/255 alpha, reaching 100/255.
	/// </summary>
	public IEnumerator showReviewDialog(){
		reviewDialog = Instantiate(reviewDialogPrefab);
		reviewDialog.transform.SetParent(canvas.transform);
		reviewDialog.transform.localScale = Vector3.one;

		reviewDialog.transform.Find("DialogOKButton").GetComponent<Button>().onClick.AddListener (() => gameSceneControllerWrapper.pushReview());
		reviewDialog.transform.Find("DialogCloseButton").GetComponent<Button>().onClick.AddListener (() => gameSceneControllerWrapper.pushCloseReviewDialog());

		reviewDialog.transform.Find("DialogTitle").GetComponent<TextMeshProUGUI>().text = LocalizationManager.Instance.GetText ("review_dialog_title");
		reviewDialog.transform.Find("DialogComment").GetComponent<Text>().text = LocalizationManager.Instance.GetText ("review_dialog_text");
		reviewDialog.transform.Find("DialogOKButton").GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText ("review_dialog_button_ok");
		reviewDialog.transform.Find("DialogCloseButton").GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText ("review_dialog_button_close");

		reviewDialog.SetActive(true);
		
		reviewDialog.transform.localPosition = new Vector3(0f, 1900f, -10f);
		
		reviewDialog.GetComponent<Transform>().DOLocalMoveY(0f, 0.8f).SetEase(Ease.InOutExpo);
		
        shade.SetActive(true);
		Color color = shade.GetComponent<Image>().color;
		shade.GetComponent<Image>().color = new Color(color.r,color.g,color.b,0);
		float deg = 5f;
		float alpha = 0f;
		for(int i=1; i<=20; i++){
			yield return new WaitForSeconds(0.001f);
			alpha = deg * i;
			shade.GetComponent<Image>().color = new Color(color.r,color.g,color.b,alpha/255);
		}

		yield return null;
	}

	/// <summary>
	/// After 0.52 s, shows the tutorial text on the first two stages of pack 0 and sets
	/// idxHintArray to the last solution move, so hint replays the whole solution.
	/// </summary>
	public IEnumerator showTutorialDialog( int stageIdx ){
		
		yield return new WaitForSeconds(0.52f);

        if (CommonData.saveData.currentPack == 0)
        {
			if (CommonData.saveData.currentStage == 0 || CommonData.saveData.currentStage == 1)
			{
				tutorialMessage.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("tutorial_dialog_text1");
				tutorialMessage.SetActive(true);
			}
		}

        idxHintArray = numHint-1;
		StartCoroutine(hint());

		yield return null;
	}

	/// <summary>
	/// Slides the review dialog up by 1900, fades the shade out by 100/255 from its current alpha
	/// and hides it, then moves on to the next stage, showing an interstitial first when the
	/// conditions below allow.
	/// </summary>
	public IEnumerator removeReiewDialog(){
		Vector3 loc = reviewDialog.transform.localPosition;
		
		reviewDialog.GetComponent<Transform>().DOLocalMoveY(loc.y+1900f, 0.5f).SetEase(Ease.OutQuint);
		
		Color color = shade.GetComponent<Image>().color;
		shade.GetComponent<Image>().color = new Color(color.r,color.g,color.b,color.a);
		float deg = 5f;
		float alpha = 0f;
		for(int i=1; i<=20; i++){
			yield return new WaitForSeconds(0.001f);
			alpha = deg * i;
			shade.GetComponent<Image>().color = new Color(color.r,color.g,color.b,color.a-alpha/255);
		}
		
		shade.SetActive(false);

			// An interstitial is shown only when ads are not removed, the stage is not one of the
			// first four of pack 0, at least two minutes have passed since the last one, and one
			// is loaded.
			if (!CommonData.saveData.adRemoved &&
			    !(CommonData.saveData.currentPack == 0 && CommonData.saveData.currentStage >= 0 && CommonData.saveData.currentStage <= 3) &&
				( DateTime.Now - CommonData.timeInterstitial).TotalMinutes >= 2 && 
				   AdManager.Instance.IsInterstitialAdLoaded(AdCategory.interstitialNext)
				){
				string stage = ConstantValue.PACKNAMES[CommonData.saveData.currentPack] + CommonData.saveData.currentStage;
				Action<AdCategory> clicked = null;
				// The handler is kept in clicked so the completion callback can unsubscribe it; it
				// logs an event if the ad takes the player out of the app.
				AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialNext).OnAdLeavingApplication += clicked = ( category ) =>
				{
					var leaveParam = new AnalyticsParameter[2];
					leaveParam[0] = new AnalyticsParameter (ConstantValue.FBPARAM_DAY,  "" + CommonData.day);
					leaveParam[1] = new AnalyticsParameter (ConstantValue.FBPARAM_STAGE,  stage);
					AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_INST_CL, leaveParam);
				};
				var param = new AnalyticsParameter[2];
				param[0] = new AnalyticsParameter (ConstantValue.FBPARAM_DAY,  "" + CommonData.day);
				param[1] = new AnalyticsParameter (ConstantValue.FBPARAM_STAGE,  stage);
				AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADSW_INST_CL, param);

				// The next stage loads from the completion callback, which also resets the
				// two-minute timer.
				AdManager.Instance.ShowInterstitial(
				AdCategory.interstitialNext,
					( category, isShown ) => 
					{
					AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialNext).OnAdLeavingApplication -= clicked;
					CommonData.timeInterstitial = DateTime.Now;
					loadGameScene();
				});
			}else{
				loadGameScene();
			}
		yield return null;
	}

	/// <summary>
	/// Saves reviewed first so the dialog is not offered again. It then slides the dialog away,
	/// fades out the shade, opens the store page for the current platform and loads the next stage.
	/// </summary>
	public IEnumerator doReview(){
		CommonData.saveData.reviewed = true;
		CommonData.Save();
		
		Vector3 loc = reviewDialog.transform.localPosition;
		
		reviewDialog.GetComponent<Transform>().DOLocalMoveY(loc.y+1900f, 0.8f).SetEase(Ease.OutQuint);
		
		Color color = shade.GetComponent<Image>().color;
		shade.GetComponent<Image>().color = new Color(color.r,color.g,color.b,color.a);
		float deg = 5f;
		float alpha = 0f;
		for(int i=1; i<=20; i++){
			yield return new WaitForSeconds(0.001f);
			alpha = deg * i;
			shade.GetComponent<Image>().color = new Color(color.r,color.g,color.b,color.a-alpha/255);
		}
		
		shade.SetActive(false);
		
		Application.OpenURL((Application.platform == RuntimePlatform.IPhonePlayer) ? ConstantValue.REVIEW_URL_IOS : ConstantValue.REVIEW_URL_ANDROID);
		
		loadGameScene();
		yield return null;
	}
	
	/// <summary>
	/// Sort key for the colour buttons; CompareTo orders colours by descending channel sum.
	/// </summary>
	class Color4Sort : System.IComparable{
		public float r = 255.0f;
		public float g = 255.0f;
		public float b = 255.0f;
		
		public Color4Sort( float r, float g, float b ) {
			this.r = r;
			this.g = g;
			this.b = b;
		}

		/// <summary>
		/// Scales each channel by 255 and truncates it, then returns the other object's value minus
		/// this one's, which sorts in descending order: first by r+g+b, then by r, g and b. For
		/// example, (1,0,0) sums to 255 and (0,0.5,0.5) to 127+127=254, so red comes first. obj
		/// must be a Color4Sort.
		/// </summary>
		public int CompareTo(object obj){

			Color4Sort col = (Color4Sort) obj;
			float rs = col.r * 255.0f;
			float gs = col.g * 255.0f;
			float bs = col.b * 255.0f;
			int rsi = (int) rs;
			int gsi = (int) gs;
			int bsi = (int) bs;
			int dist2origin0 = (rsi) + (gsi) + (bsi);

			float rt = this.r * 255.0f;
			float gt = this.g * 255.0f;
			float bt = this.b * 255.0f;
			int rti = (int) rt;
			int gti = (int) gt;
			int bti = (int) bt;
			int dist2origin1 = (rti) + (gti) + (bti);

			if (dist2origin0 != dist2origin1){
				return (dist2origin0 - dist2origin1);
			}
			if (rsi != rti){
				return (rsi - rti);
			}
			if (gsi != gti){
				return (gsi - gti);
			}
			if (bsi != bti){
				return (bsi - bti);
			}
			return 0;
		}
	}
}
