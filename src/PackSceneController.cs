/*
 * Builds the pack selection list and handles navigation. putPackButtons clones one button per pack
 * from a template and fills in the name, cleared count and lock or crown state from
 * CommonData.saveData. It wires unlocked buttons to open the Stage scene for that pack. A
 * coming-soon entry and the total cleared count are added after the loop.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PackSceneController : MonoBehaviour
{
    [SerializeField]
    private GameObject packButton;
    [SerializeField]
    private GameObject packButtonBoard;
    [SerializeField]
    private GameObject textTotalClear;
    [SerializeField]
    private GameObject commingSoon;

   
    public void backToTop()
    {
        SceneManager.LoadScene("Main");
    }

    public void loadStageSelectScene(int idx)
    {
        Debug.Log("pack(" + idx + ")");
        CommonData.saveData.currentPack = idx;
        SceneManager.LoadScene("Stage");
    }

    public void putPackButtons()
    {
        int totalClear = 0;
        CommonData.panelReputInterval = 1.2f;
        for (int i = 0; i < ConstantValue.NUM_PACK; i++)
        {
            GameObject packBtn = Instantiate(packButton);
            packBtn.SetActive(true);
            packBtn.transform.SetParent(packButtonBoard.transform);
            // Buttons stack upward 240 units apart: pack 0 at y = -120, pack 1 at 120, pack 2 at
            // 360.
            packBtn.transform.localPosition = new Vector2(0, -120f + (240f * i));
            packBtn.transform.localScale = Vector3.one;

            GameObject target = packBtn.transform.Find("PackName").gameObject;
            target.GetComponent<TMPro.TextMeshProUGUI>().SetText(ConstantValue.PACKNAMES[i]);

            int packClear = 0;
            for (int j = 0; j < ConstantValue.NUM_STAGE; j++)
            {
                if (CommonData.saveData.stageCleared[i, j])
                {
                    packClear += 1;
                }
            }
            // The total also counts cleared stages in locked packs.
            totalClear += packClear;
            GameObject packStatus = packBtn.transform.Find("PackStatus").gameObject;
            // Locked packs show only the lock icon and get no click listener.
            if (CommonData.saveData.packLocked[i])
            {
                packStatus.SetActive(false);
                target = packBtn.transform.Find("IconLock").gameObject;
                target.SetActive(true);
            }
            else
            {

                // Status children are picked by position: child 2 shows the cleared count and
                // child 0 shows the stage total.
                target = packStatus.transform.GetChild(2).gameObject;
                target.GetComponent<Text>().text = "" + packClear + "";

                target = packStatus.transform.GetChild(0).gameObject;
                target.GetComponent<Text>().text = "" + ConstantValue.NUM_STAGE + "";

                if (CommonData.saveData.packCompleted[i])
                {
                    target = packBtn.transform.Find("IconCrown").gameObject;
                    target.SetActive(true);
                }



                Debug.Log("Set packIdx(" + i + ")");
                // Copies i because a for-loop variable is shared across iterations; without the
                // copy every button would open pack NUM_PACK.
                int idx = i;
                packBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    loadStageSelectScene(idx);
                });
            }

        }

        GameObject commingSoonObj = GameObject.Instantiate(commingSoon);
        commingSoonObj.SetActive(true);
        commingSoonObj.transform.SetParent(packButtonBoard.transform);
        commingSoonObj.transform.localScale = Vector3.one;
        
        textTotalClear.GetComponent<Text>().text = string.Format("{0}", totalClear);
    }
}
