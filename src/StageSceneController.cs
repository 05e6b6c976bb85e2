/*
 * Builds the stage selection grid for the current pack, with one button per stage styled as
 * locked, cleared with stars, or open. It also shows a count of cleared stages and a badge on
 * uncleared hint stages. Cleared and open buttons call loadGameScene with their index, which
 * records it as the current stage before loading the Game scene; backToPack returns to the Pack
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//ステージシーンを管理します
public class StageSceneController: MonoBehaviour {
    [SerializeField] GameObject stageButton;  //通常ボタンのプレハブを格納
    [SerializeField] GameObject stageButtonBoard;  //通常ボタンボード表示
    [SerializeField] GameObject textTotalClear;  //クリア数表示
	[SerializeField] GameObject packName;  //パック名

    //Pushボタンが押された時の処理
    public void backToPack(){
        SceneManager.LoadScene("Pack");
    }
    //ゲームシーンの読み込み
    public void loadGameScene( int idx){
        // idx is zero-based, matching the i that putStageButtons passes.
        CommonData.saveData.currentStage = idx;
        SceneManager.LoadScene("Game");
    }
    public void putStageButtons(){
        // ステージをインスタンスする
		int totalClear = 0;  //クリアステージ数
		//パック名表示
		packName.GetComponent<Text> ().text = ConstantValue.PACKNAMES[CommonData.saveData.currentPack];

	    // Reads stageLocked, stageCleared and stageStars for the current pack at each index.
	    for(int i=0; i<ConstantValue.NUM_STAGE; i++){
            GameObject button_ = Instantiate(stageButton);
            button_.SetActive(true);
            button_.transform.SetParent( stageButtonBoard.transform );
            button_.transform.localScale = Vector3.one;
            
			Debug.Log("pack(" + CommonData.saveData.currentPack + ") Stage("+ i +")");

			// Clears are counted separately from styling, so a stage that is both locked and
			// cleared still counts.
			if(CommonData.saveData.stageCleared[CommonData.saveData.currentPack,i])
			{
				totalClear++;
			}

            //ボタン情報
			GameObject opened = button_.transform.Find("OpenedCircle").gameObject;  //未クリア時のボタン
			GameObject baseColor = button_.transform.Find ("BaseCircle").gameObject;  
			GameObject open = button_.transform.Find ("OpenCircle").gameObject;  //開放済
			GameObject textOpen = button_.transform.Find ("Text_Open").gameObject;  //Open
			GameObject textDone = button_.transform.Find ("Text_Done").gameObject;  //Clear
			GameObject textLocked = button_.transform.Find ("Text_Locked").gameObject;  //Locked

			// Order matters: locked wins over cleared, which wins over open.
			if (CommonData.saveData.stageLocked [CommonData.saveData.currentPack, i])
			{
				//Lockedボタンの時
                baseColor.GetComponent<Image> ().color = ConstantValue.STAGEBUTTON_BASE_COLOR_LOCKED;
				open.SetActive(false);
				textOpen.SetActive(false);
				textDone.SetActive(false);
				textLocked.SetActive(true);
				// Disabling the Button component leaves the locked circle visible but not
				// clickable.
				baseColor.GetComponent<Button>().enabled = false;
				// Labels are one-based: i = 0 shows "1".
				textLocked.GetComponent<Text>().text = "" + (i + 1) + "";
			}
			else if(CommonData.saveData.stageCleared[CommonData.saveData.currentPack,i])
			{
			    //ステージ終了時ボタンの時の処理
        	    baseColor.GetComponent<Image> ().color = ConstantValue.STAGEBUTTON_BASE_COLOR_CLEARED;
				open.SetActive(false);
				textOpen.SetActive(false);
				textDone.SetActive(true);
				textLocked.SetActive(false);
				textDone.GetComponent<Text>().text = "" + (i + 1) + "";
                    //ボタンのロジック
				int wk = i; //これしないとuRogineで参照エラー
				// A C# for loop has one shared i, so capturing it directly would make every button
				// load index NUM_STAGE.
				baseColor.GetComponent<Button> ().onClick.AddListener(() => { loadGameScene(wk); });

                    //星の数
                switch(CommonData.saveData.stageStars[CommonData.saveData.currentPack,i]){
                        // Stars 1 to 3 switch on the matching icon; any other value shows none.
                        case 1 :
                            button_.transform.Find ("UI_ClearStar1").gameObject.SetActive (true);
                        break;
                        case 2 :
                            button_.transform.Find ("UI_ClearStar2").gameObject.SetActive (true);
                        break;
                        case 3 :
                            button_.transform.Find ("UI_ClearStar3").gameObject.SetActive (true);
                        break;
                    }
            }
			else
			{
				//通常ボタン
				baseColor.SetActive(false);
				open.SetActive (false);
				opened.SetActive (true);
				textOpen.SetActive(true);
				textDone.SetActive(false);
				textLocked.SetActive(false);
				textOpen.GetComponent<Text>().text = "" + (i + 1) + "";
                    //ボタンのロジック
				int wk = i; //これしないとuRogineで参照エラー
				// Open stages are clicked on the OpenedCircle, since BaseCircle is deactivated for
				// them.
				opened.GetComponent<Button> ().onClick.AddListener(() => { loadGameScene(wk); });
			}
			//ヒントまとめてもらえる画面か
			if (!(CommonData.saveData.stageCleared [CommonData.saveData.currentPack, i])) {
				int j = 0;
				for (; j < ConstantValue.HINT_STAGES.Length; j++) {
					// Linear search for the one-based stage number, so i = 4 looks for 5; j equals
					// the array length only when no entry matched.
					if (i+1 == ConstantValue.HINT_STAGES [j])
						break;
				}
				if (j != ConstantValue.HINT_STAGES.Length) {
					button_.transform.Find ("HintStageBatch").gameObject.SetActive (true);
				}
			}
        }

        //クリア数表記を表示
        textTotalClear.GetComponent<Text>().text = "" + totalClear + "";
    }
}
