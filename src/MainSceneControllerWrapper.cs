/*
 * Holds the title scene's button handlers, which forward to MainSceneController and
 * ShopController; Start also disables the resume interstitial when ads were removed.
 */
using Belravio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainSceneControllerWrapper : MonoBehaviour
{
    [SerializeField]
    private MainSceneController mainSceneController;
    [SerializeField]
    private ShopController shopController;

    [SerializeField]
    private GameObject recommendBadge;
    [SerializeField]
    private GameObject gameBoard;

    private System.Collections.IEnumerator Start()
    {
        

        if (CommonData.saveData.adRemoved)
        {
            AdCategory[] adCategoryArray = {
                AdCategory.interstitialResume,
            };
            AdManager.Instance.DisableAds(adCategoryArray);
        }

        
        yield return null;
    }

    /// <summary>
    /// While pack 0, stage 0 is not cleared, a player goes straight into that stage in the Game
    /// scene; after that, the button opens the pack list.
    /// </summary>
    public void pushMove()
    {
        if (!CommonData.saveData.stageCleared[0,0])
        {
            Debug.Log("here stage not cleared yet");
            CommonData.saveData.currentPack = 0;
            CommonData.saveData.currentStage = 0;
            SceneManager.LoadScene("Game");
        }
        else
        {
            Debug.Log("here stage cleared already");
            mainSceneController.moveToPack();
        }
    }

    public void pushShop()
    {
        shopController.openShop();
    }

    public void pushContact()
    {
        Application.OpenURL(ConstantValue.EMAIL_ANDROID);
    }

    /// <summary>
    /// Marks the recommendation as seen and saves at once, so the flag persists.
    /// </summary>
    public void pushRecommend()
    {
        recommendBadge.SetActive(false);
        CommonData.saveData.recommendShown = true;
        CommonData.Save();
    }

}
