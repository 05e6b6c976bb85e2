/*
 * Runs the title scene: it sets up the menu buttons and banner ad, then loops through three board
 * layouts read from text resources. Each layout becomes a grid of panel objects under GameBoard,
 * with a column of side panels on each side. Every panel is registered in currentPanelMap under an
 * integer key that packs x, y and panel type. Start loads a layout, destroys the previous layout's
 * objects held in tmpPanelMap, waits, advances the shared loopColor index, starts one flip
 * coroutine per panel, waits again and hands the current map over to tmpPanelMap. The
 * neighbor-search helpers read the same map and colorArray to find adjacent panels of matching
 * color.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Belravio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainSceneController : MonoBehaviour
{
    [SerializeField]
    private GameObject canvas;
    [SerializeField]
    private GameObject shade;
    [SerializeField]
    private GameObject GameBoard;
    [SerializeField]
    private GameObject[] panel;
    [SerializeField]
    private GameObject lblVersion;
    [SerializeField]
    private GameObject imageLogo;
    [SerializeField]
    private GameObject buttonNext;
    [SerializeField]
    private GameObject imageBorder;

    [SerializeField]
    private GameObject badgeRecommend;
    [SerializeField]
    private GameObject btnSetting;

    [SerializeField]
    private GameObject btnShop;

    [SerializeField]
    private GameObject btnRecommend;

    /// <summary>
    /// Palette of the layout most recently loaded by loadInitialAnimationData; panel colorIdx
    /// values index into it, and each load replaces it.
    /// </summary>
    Color[] colorArray;
    Color[] preColorArray;
    GameObject[] FourPanels;

    int idxColorArray;
    int idxReversingColor;
    /// <summary>
    /// Panels of the layout now shown, keyed by x * 10000 + y * 100 + type, where side panels use
    /// 15 or 25 as the type. It is filled synchronously while the panel coroutines run up to their
    /// first yield.
    /// </summary>
    Dictionary<int, GameObject> currentPanelMap;
    /// <summary>
    /// Panels of the previous layout, kept until the next layout has been built and then destroyed
    /// in Start.
    /// </summary>
    Dictionary<int, GameObject> tmpPanelMap;

    float centerBoardY;
    float bottomBoardY;
    
    /// <summary>
    /// Position in loopColor, cycling 0, 1, 2; Start advances it between loading a layout and
    /// flipping its panels.
    /// </summary>
    int index;
    /// <summary>
    /// Three cycle colors, one per layout index; the count must match the wrap at 2 in Start,
    /// getNextIndex and getPreviousIndex.
    /// </summary>
    Color[] loopColor = { new Color(173f / 255f, 216f / 255f, 230f / 255f), new Color(255f / 255f, 248f / 255f, 220f / 255f), new Color(0, 52f / 255f, 102f / 255f) };
    Color[] sideColor = { Color.red, Color.blue, Color.yellow };
    /// <summary>
    /// Kept so OnDestroy can remove the same delegate that Start attached to the banner listener.
    /// </summary>
    Action<AdCategory> bannerClicked;

    // Start is called before the first frame update
    public IEnumerator Start()
    {
        // Offset added to every model type when a prefab is picked from panel.
        CommonData.animetionType = 2;

        if (!CommonData.saveData.recommendShown)
        {
            Debug.Log(" -1");
            badgeRecommend.SetActive(false);
        }
        else
        {
            Debug.Log(" -2");
            badgeRecommend.SetActive(false);
        }

        btnRecommend.SetActive(false);

        // Places the settings and shop buttons at x = -150 and x = 150, keeping their y and z.
        btnSetting.transform.localPosition = new Vector3(-150, btnSetting.transform.localPosition.y, btnSetting.transform.localPosition.z);
        btnShop.transform.localPosition = new Vector3(150, btnShop.transform.localPosition.y, btnShop.transform.localPosition.z);


        if (!CommonData.saveData.adRemoved)
        {
            AdManager.Instance.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Bottom);

            // Subscribes the handler and stores it in bannerClicked in one expression; each banner
            // click that leaves the app logs an analytics event carrying the current day.
            AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication += bannerClicked = delegate (AdCategory category)
            {
                Debug.Log("Banner clicked");
                AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_BN, new AnalyticsParameter(ConstantValue.FBPARAM_DAY, CommonData.day + ""));

            };
        

            AdManager.Instance.ShowBannerAd(AdCategory.banner);

        }
        else
        {
            AdManager.Instance.HideBannerAd(AdCategory.banner);
        }

        FourPanels = new GameObject[5];

        this.shade.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 230f / 255f);

        currentPanelMap = new Dictionary<int, GameObject>();
        tmpPanelMap = new Dictionary<int, GameObject>();

        index = 0;
        bool isFirst = true;
        // Runs for the life of the scene; Unity stops the coroutine only when this object is
        // destroyed or disabled, or when the scene unloads.
        while (true)
        {
            // The first layout is placed without the flip animation, so the board fills at once;
            // later layouts take the animated path.
            if (isFirst)
            {
                loadInitialAnimationData(false, index);
                isFirst = false;
            }
            else
            {
                loadInitialAnimationData(true, index);
            }


            // The old panels are destroyed only after the new layout exists, so the board never
            // goes empty between layouts; on the first pass the map is empty.
            foreach (var kvPair in tmpPanelMap)
            {
                Destroy(kvPair.Value);
            }
            tmpPanelMap.Clear();
            yield return new WaitForSeconds(2f);

            // Wraps 0 → 1 → 2 → 0, matching the three layout resources and the three loopColor
            // entries.
            if (index == 2)
            {
                index = 0;
            }
            else
            {
                index++;
            }

            // index has already advanced here, so each flip coroutine colors its panel with the
            // next cycle's loopColor entry.
            foreach (var kvPair in currentPanelMap)
            {
                StartCoroutine(reverseEachPanel2(kvPair.Key, new Color(245f, 239f, 227f)));
            }

            yield return new WaitForSeconds(3f);
          
            // Hands this layout's panels over for destruction after the next load. Clearing
            // currentPanelMap lets the next load Add the same keys again without a duplicate-key
            // exception.
            foreach (var kvPair in currentPanelMap)
            {
                tmpPanelMap[kvPair.Key] = kvPair.Value;
                
            }
            currentPanelMap.Clear();

        }
    }

    /// <summary>
    /// Removes the handler attached in Start.
    /// </summary>
    void OnDestroy()
    {
        AdManager.Instance.GetBannerAdListener(AdCategory.banner).OnAdLeavingApplication -= bannerClicked;
    }

    public void loadInitialAnimationData(bool animOn, int idx)
    {
        int colorArraySize = 0;
        string[] data_values;
        // Resources.Load returns null when no asset exists at the path, and the as-cast gives null
        // for a non-text asset; either case makes data.text throw.
        TextAsset data = Resources.Load(ConstantValue.DIR_TOPANIMATION + "/" + idx) as TextAsset;
        data_values = data.text.Split(char.Parse("\n"));

        for (int i = 0; i < data_values.Count(); i++)
        {
            string[] inner_elems = data_values[i].Split(char.Parse(","));

            if (i == 0)
            {
                // The first line must be the palette size, because it also fixes where the grid
                // lines begin.
                colorArraySize = int.Parse(inner_elems[0]);
                colorArray = new Color[colorArraySize];
            }
            else if (i >= 1 && i <= colorArraySize)
            {

                colorArray[i - 1] = new Color(float.Parse(inner_elems[0], CultureInfo.InvariantCulture), float.Parse(inner_elems[1], CultureInfo.InvariantCulture), float.Parse(inner_elems[2], CultureInfo.InvariantCulture));
            }
            else if (i > colorArraySize && i <= colorArraySize + ConstantValue.GAMEBOARD_ROW)
            {
                for (int j = 0; j < ConstantValue.GAMEBOARD_COL; j++)
                {
                    int elemType = int.Parse(inner_elems[j].Substring(0, 1));
                    int elemIndexA = int.Parse(inner_elems[j].Substring(1, 1));
                    int elemIndexB = int.Parse(inner_elems[j].Substring(2, 1));

                    loadPanel(animOn, j, (ConstantValue.GAMEBOARD_ROW - 1) - (i - (colorArraySize + 1)), elemType, elemIndexA, elemIndexB);

                }
            }
            else if (i == colorArraySize + ConstantValue.GAMEBOARD_ROW + 1)
            {

                continue;
            }
            else if (i == colorArraySize + ConstantValue.GAMEBOARD_ROW + 2)
            {


            }
        }

        // Side panels are laid out for every row and column with color indexes fixed at 0; their
        // visible colors come from loopColor, not colorArray.
        for (int i = 0; i < ConstantValue.GAMEBOARD_ROW; i++)
        {
            for (int j = 0; j < ConstantValue.GAMEBOARD_COL; j++)
            {
                int elemIndexA = 0;
                int elemIndexB = 0;

                loadPanelSide(animOn, j, (ConstantValue.GAMEBOARD_ROW - 1) - i, elemIndexA, elemIndexB);

            }
        }
    }

   
    /// <summary>
    /// Switches to the pack selection scene; the wrapper calls this once the first stage is
    /// cleared.
    /// </summary>
    public void moveToPack()
    {
        SceneManager.LoadScene("Pack");
    }

    /// <summary>
    /// Turns a cell's type into one or two panel objects. Types 1 to 4 give a pair of half panels
    /// (model 5), each with its own rotation sequence. The front takes the cell's type and color A,
    /// and the back takes PanelController's counter type and color B. Type 5 gives one full panel
    /// (model 0) with color A. Any other type reaches the pair branch with model 0 and no rotation.
    /// </summary>
    private void loadPanel(bool doAnimation, int x, int y, int panelType, int idxColorA, int idxColorB)
    {

        int modelType = 0;
        int counterModelType = 0;
        // A 1x1 array has Length 1, and 1 / 3 is 0 in integer division, so the rotation loops run
        // zero times; this expresses "no rotation", and rotChild is never replaced here.
        float[,] rotChild = new float[1, 1];
        float[,] rotFront = new float[1, 1];
        float[,] rotBack = new float[1, 1];

        switch (panelType)
        {
            case 1:

                // Each row is one Rotate(x, y, z) call applied in order, so row order matters:
                // here a -90 degree turn about z comes first, then 90 degrees about x.
                rotFront = new float[,] { { 0, 0, -90f }, { 90f, 0, 0 } };
                modelType = 5;

                rotBack = new float[,] { { 0, 0, 90f }, { 90f, 0, 0 } };
                counterModelType = 5;

                break;
            case 2:
                rotFront = new float[,] { { 90f, 0, 0 } };
                modelType = 5;

                rotBack = new float[,] { { 0, 180f, 0 }, { -90f, 0, 0 } };
                counterModelType = 5;
                break;

            case 3:

                rotFront = new float[,] { { 0, 0, 90f }, { 90f, 0, 0 } };
                modelType = 5;

                rotBack = new float[,] { { 0, 0, -90f }, { 90f, 0, 0 } };
                counterModelType = 5;

                break;
            case 4:

                rotFront = new float[,] { { 0, 180f, 0 }, { -90f, 0, 0 } };
                modelType = 5;

                rotBack = new float[,] { { 90f, 0, 0 } };
                counterModelType = 5;
                break;

            case 5:
                rotFront = new float[,] { { 90f, 0, 0 } };
                modelType = 0;

                break;
            default:

                break;
        }

        if (panelType == 5)
        {
            StartCoroutine(loadPanelObject(doAnimation, modelType, panelType, x, y, idxColorA, rotFront, rotChild));

        }
        else
        {
            StartCoroutine(loadPanelObject(doAnimation, modelType, panelType, x, y, idxColorA, rotFront, rotChild));
            StartCoroutine(loadPanelObject(doAnimation, counterModelType, PanelController.getCounterPanelType(panelType), x, y, idxColorB, rotBack, rotChild));

        }


    }

    /// <summary>
    /// Adds the two side panels for one cell: one shifted a full board width to the left (side 1)
    /// and one to the right (side 2), both model 0 with a single 90 degree x rotation.
    /// </summary>
    private void loadPanelSide(bool doAnimation, int x, int y, int idxColorA, int idxColorB)
    {

        int modelType = 0;
        float[,] rotChild = new float[1, 1];
        float[,] rotSide = new float[,] { { 90f, 0, 0 } };

        StartCoroutine(loadPanelObjectSide(1, doAnimation, modelType, x, y, idxColorA, rotSide, rotChild));
        StartCoroutine(loadPanelObjectSide(2, doAnimation, modelType, x, y, idxColorA, rotSide, rotChild));


    }

    /// <summary>
    /// Builds one side panel. It runs synchronously up to its first yield, so the panel is already
    /// in currentPanelMap when loadPanelSide returns.
    /// </summary>
    private IEnumerator loadPanelObjectSide(int side, bool doAnimation, int modelType, int x, int y, int idxColor, float[,] angles, float[,] angles2)
    {
        GameObject go = Instantiate(panel[modelType + CommonData.animetionType]);

        go.transform.SetParent(GameBoard.transform);

        go.transform.localScale = new Vector3(ConstantValue.PANEL_SCALE, ConstantValue.PANEL_SCALE, ConstantValue.PANEL_SCALE);

        for (int j = 0; j < (angles2.Length / 3); j++)
        {
            // Rotates the instance's grandchild; every caller here passes a 1x1 angles2, so this
            // loop has no rows to apply.
            go.transform.GetChild(0).gameObject.transform.GetChild(0).transform.Rotate(angles2[j, 0], angles2[j, 1], angles2[j, 2]);
        }
        for (int j = 0; j < (angles.Length / 3); j++)
        {
            go.transform.Rotate(angles[j, 0], angles[j, 1], angles[j, 2]);
        }

        if (side == 1)
        {
            // Shifted by GAMEBOARD_COL * PANEL_GAP so the side columns sit outside the board; on
            // side 1, x = 0 lands one board width left of board column 0.
            go.transform.localPosition = new Vector3(-49.5f + x * ConstantValue.PANEL_GAP - (ConstantValue.PANEL_GAP * ConstantValue.GAMEBOARD_COL), -45F + y * ConstantValue.PANEL_GAP, 0);
        }
        else
        {
            go.transform.localPosition = new Vector3(-49.5f + x * ConstantValue.PANEL_GAP + (ConstantValue.PANEL_GAP * ConstantValue.GAMEBOARD_COL), -45F + y * ConstantValue.PANEL_GAP, 0);
        }

        Renderer[] rends = go.GetComponentsInChildren<Renderer>();
        // Renderer.materials returns instances owned by this renderer, so color changes affect
        // only this panel; materials 0 and 1 of the first renderer must exist.
        Material[] mats = rends[0].materials;

        PanelController pcon = go.GetComponentInChildren<PanelController>();
        // Side keys end in 15 (left) or 25 (right): x = 2, y = 3, side 1 gives 20000 + 300 + 15 =
        // 20315.
        pcon.locationKey = x * 10000 + y * 100 + 5 + (10 * (side));
        pcon.modelIndex = (modelType + CommonData.animetionType);

        pcon.isSide = true;

        pcon.colorIdx = idxColor;
        // Add would throw on a repeated key; with this check, a repeat leaves the first object in
        // the map.
        if (!currentPanelMap.ContainsKey(pcon.locationKey))
        {
            currentPanelMap.Add(pcon.locationKey, go);
        }

        // Animated path: material 1 takes this cycle's loopColor, material 0 takes the next
        // cycle's, and the panel's Animation plays after half a second.
        if (doAnimation)
        {
            mats[1].EnableKeyword("_EMISSION");
            mats[1].SetColor("_Color", loopColor[index]);

            mats[0].EnableKeyword("_EMISSION");
            mats[0].SetColor("_Color", loopColor[getNextIndex()]);

            yield return new WaitForSeconds(0.5f);
            Animation anim1 = go.GetComponentInChildren<Animation>();
            anim1.Play();
        }
        else
        {
            // Static path for the first layout: only material 1 is colored, with the entry after
            // index (loopColor[1] when index is 0).
            mats[1].EnableKeyword("_EMISSION");
            mats[1].SetColor("_Color", loopColor[getNextIndex()]);
        }

        yield return null;
    }

    /// <summary>
    /// Returns the entry after index in the 0..2 cycle without changing index: 2 gives 0, otherwise
    /// index + 1.
    /// </summary>
    private int getNextIndex()
    {
        if (index == 2)
        {
            return 0;
        }
        else
        {
            return index + 1;
        }
    }
    /// <summary>
    /// Returns the entry before index in the cycle: 0 gives 2, otherwise index - 1.
    /// </summary>
    private int getPreviousIndex()
    {
        if (index == 0)
        {
            return 2;
        }
        else
        {
            return index - 1;
        }
    }

    /// <summary>
    /// Builds one board panel at cell (x, y), records it under x * 10000 + y * 100 + panelType (x =
    /// 3, y = 4, type 2 gives 30402) and colors it from the layout palette. Dictionary.Add throws
    /// on a repeated key, so a layout may hold each type only once per cell. Like the side version,
    /// it runs synchronously until its first yield.
    /// </summary>
    private IEnumerator loadPanelObject(bool doAnimation, int modelType, int panelType, int x, int y, int idxColor, float[,] angles, float[,] angles2)
    {
        GameObject go = Instantiate(panel[modelType + CommonData.animetionType]);

        go.transform.SetParent(GameBoard.transform);

        go.transform.localScale = new Vector3(ConstantValue.PANEL_SCALE, ConstantValue.PANEL_SCALE, ConstantValue.PANEL_SCALE);

        for (int j = 0; j < (angles2.Length / 3); j++)
        {
            go.transform.GetChild(0).gameObject.transform.GetChild(0).transform.Rotate(angles2[j, 0], angles2[j, 1], angles2[j, 2]);
        }
        for (int j = 0; j < (angles.Length / 3); j++)
        {
            go.transform.Rotate(angles[j, 0], angles[j, 1], angles[j, 2]);
        }

        // Cells are PANEL_GAP apart, starting from (-49.5, -45) in GameBoard's local space.
        go.transform.localPosition = new Vector3(-49.5f + x * ConstantValue.PANEL_GAP, -45F + y * ConstantValue.PANEL_GAP, 0);


        Renderer[] rends = go.GetComponentsInChildren<Renderer>();
        Material[] mats = rends[0].materials;

        PanelController pcon = go.GetComponentInChildren<PanelController>();
        // The key packs the coordinates in decimal digits and is decoded again in
        // getPanelChildren; it stays unambiguous while y and panelType are below 100.
        pcon.locationKey = x * 10000 + y * 100 + panelType;
        pcon.modelIndex = (modelType + CommonData.animetionType);
        pcon.isSide = false;
        pcon.colorIdx = idxColor;

        currentPanelMap.Add(pcon.locationKey, go);


        if (doAnimation)
        {
            mats[1].EnableKeyword("_EMISSION");
            mats[1].SetColor("_Color", loopColor[index]);
            mats[0].EnableKeyword("_EMISSION");
            // isSide was set to false just above, so material 0 takes the palette color of
            // idxColor.
            if (!pcon.isSide)
            {
                // Rebuilding the color from r, g and b drops the palette alpha in favor of 1.
                mats[0].SetColor("_Color", new Color(colorArray[idxColor].r, colorArray[idxColor].g, colorArray[idxColor].b));
            }
            else
            {
                mats[0].SetColor("_Color", loopColor[index]);
            }


            yield return new WaitForSeconds(0.5f);
            Animation anim1 = go.GetComponentInChildren<Animation>();
            anim1.Play();
        }
        else
        {
            mats[1].EnableKeyword("_EMISSION");
            // Static path: material 1 shows the palette color directly, and no animation plays.
            mats[1].SetColor("_Color", new Color(colorArray[idxColor].r, colorArray[idxColor].g, colorArray[idxColor].b));
        }

        yield return null;
    }

    /// <summary>
    /// Maps a board corner to a code: (0, 0) gives 1, top-left gives 0, top-right gives 3,
    /// bottom-right gives 2, and any other cell gives -1. y = 0 is the bottom row because grid
    /// lines are flipped on load.
    /// </summary>
    private int getCornerType(int x, int y)
    {
        if (x == 0 && y == 0)
        {
            return 1;
        }
        else if (x == 0 && y == ConstantValue.GAMEBOARD_ROW - 1)
        {
            return 0;
        }
        else if (x == ConstantValue.GAMEBOARD_COL - 1 && y == ConstantValue.GAMEBOARD_ROW - 1)
        {
            return 3;
        }
        else if (x == ConstantValue.GAMEBOARD_COL - 1 && y == 0)
        {
            return 2;
        }

        return -1;
    }

    /// <summary>
    /// Flip step started by Start after index has advanced. It waits one second, then sets material
    /// 1 to the panel's palette color (for side panels, the new loopColor entry). It then sets
    /// material 0 to the new loopColor entry and plays the panel's Animation.
    /// </summary>
    private IEnumerator reverseEachPanel2(int locationKey, Color col)
    {
        // Looked up before the first yield, so the later handover to tmpPanelMap in Start does not
        // affect this coroutine.
        GameObject curPanel = currentPanelMap[locationKey];
        PanelController pcon = curPanel.GetComponentInChildren<PanelController>();
        Renderer[] rends = curPanel.GetComponentsInChildren<Renderer>();
        Material[] mats = rends[0].materials;

        yield return new WaitForSeconds(1f);

        mats[1].EnableKeyword("_EMISSION");
        if (!pcon.isSide)
        {
            mats[1].SetColor("_Color", colorArray[pcon.colorIdx]);
        }
        else
        {
            mats[1].SetColor("_Color", loopColor[index]);
        }

        mats[0].EnableKeyword("_EMISSION");
        mats[0].SetColor("_Color", loopColor[index]);



        Animation anim1 = curPanel.GetComponentInChildren<Animation>();
        anim1.Play();

        yield return null;
    }

    /// <summary>
    /// Returns the same-colored neighbors of a panel, so a search can continue outward from it. The
    /// type in the key decides which sides are tried: type 1 top and left, 2 bottom and left, 3
    /// bottom and right, 4 top and right, 5 to 8 all four. A side is skipped at the board edge and
    /// when it is the side recorded in searchDirection.
    /// </summary>
    private List<GameObject> getPanelChildren(GameObject parent, Color destColor)
    {
        List<GameObject> page = new List<GameObject>();

        PanelController pcon = parent.GetComponentInChildren<PanelController>();

        // Decodes locationKey: 30402 gives x = 3, y = 4 and type 2.
        int panelX = pcon.locationKey / 10000;
        int panelY = (pcon.locationKey % 10000) / 100;
        int panelType = pcon.locationKey % 100;
        int searchDirection = pcon.searchDirection;

        switch (panelType)
        {
            case 1:
                // searchDirection 1 is set on a panel found by getBottomPanel, that is, one
                // reached from the panel above, so going back up is skipped.
                if (panelY < ConstantValue.GAMEBOARD_ROW - 1 && searchDirection != 1)
                {
                    GameObject tmp = getTopPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                if (panelX > 0 && searchDirection != 3)
                {
                    GameObject tmp = getLeftPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                break;

            case 2:
                if (panelY > 0 && searchDirection != 0)
                {
                    GameObject tmp = getBottomPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }

                if (panelX > 0 && searchDirection != 3)
                {
                    GameObject tmp = getLeftPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                break;
            case 3:
                if (panelY > 0 && searchDirection != 0)
                {
                    GameObject tmp = getBottomPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                if (panelX < ConstantValue.GAMEBOARD_COL - 1 && searchDirection != 2)
                {
                    GameObject tmp = getRightPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                break;
            case 4:
                if (panelY < ConstantValue.GAMEBOARD_ROW - 1 && searchDirection != 1)
                {
                    GameObject tmp = getTopPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                if (panelX < ConstantValue.GAMEBOARD_COL - 1 && searchDirection != 2)
                {
                    GameObject tmp = getRightPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                break;
            case 5:
            case 6:
            case 7:
            case 8:
                if (panelY > 0 && searchDirection != 0)
                {
                    GameObject tmp = getBottomPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                if (panelY < ConstantValue.GAMEBOARD_ROW - 1 && searchDirection != 1)
                {
                    GameObject tmp = getTopPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                if (panelX > 0 && searchDirection != 3)
                {
                    GameObject tmp = getLeftPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                if (panelX < ConstantValue.GAMEBOARD_COL - 1 && searchDirection != 2)
                {
                    GameObject tmp = getRightPanel(panelX, panelY, destColor, pcon.distance);
                    if (tmp != null)
                    {
                        page.Add(tmp);
                    }
                }
                break;

        }


        return page;
    }

    /// <summary>
    /// Looks at cell (x - 1, y) for type 3, then 4, then 5, and checks only the first key present;
    /// if that panel has another color the result is null, even when a later type would match. A
    /// found panel gets searchDirection 2.
    /// </summary>
    private GameObject getLeftPanel(int x, int y, Color color, int parentDistance)
    {
        int leftPanelKeySide = (x - 1) * 10000 + y * 100 + 3;
        if (currentPanelMap.ContainsKey(leftPanelKeySide))
        {
            return getNeighborPanel(leftPanelKeySide, color, parentDistance, 2);
        }
        int leftPanelKeyType1 = (x - 1) * 10000 + y * 100 + 4;
        if (currentPanelMap.ContainsKey(leftPanelKeyType1))
        {
            return getNeighborPanel(leftPanelKeyType1, color, parentDistance, 2);
        }
        int leftPanelKeyType2 = (x - 1) * 10000 + y * 100 + 5;
        if (currentPanelMap.ContainsKey(leftPanelKeyType2))
        {
            return getNeighborPanel(leftPanelKeyType2, color, parentDistance, 2);
        }
        return null;
    }

    /// <summary>
    /// Looks at cell (x + 1, y) for type 1, then 2, then 5, and checks only the first key present.
    /// A found panel gets searchDirection 3.
    /// </summary>
    private GameObject getRightPanel(int x, int y, Color color, int parentDistance)
    {
        int rightPanelKeySide = (x + 1) * 10000 + y * 100 + 1;
        if (currentPanelMap.ContainsKey(rightPanelKeySide))
        {
            return getNeighborPanel(rightPanelKeySide, color, parentDistance, 3);
        }
        int rightPanelKeyType1 = (x + 1) * 10000 + y * 100 + 2;
        if (currentPanelMap.ContainsKey(rightPanelKeyType1))
        {
            return getNeighborPanel(rightPanelKeyType1, color, parentDistance, 3);
        }
        int rightPanelKeyType2 = (x + 1) * 10000 + y * 100 + 5;
        if (currentPanelMap.ContainsKey(rightPanelKeyType2))
        {
            return getNeighborPanel(rightPanelKeyType2, color, parentDistance, 3);
        }
        return null;
    }

    /// <summary>
    /// Looks at cell (x, y - 1) for type 1, then 4, then 5, and checks only the first key present.
    /// A found panel gets searchDirection 1.
    /// </summary>
    private GameObject getBottomPanel(int x, int y, Color color, int parentDistance)
    {
        int bottomPanelKeySide = x * 10000 + (y - 1) * 100 + 1;
        if (currentPanelMap.ContainsKey(bottomPanelKeySide))
        {
            return getNeighborPanel(bottomPanelKeySide, color, parentDistance, 1);
        }
        int bottomPanelKeyType1 = x * 10000 + (y - 1) * 100 + 4;
        if (currentPanelMap.ContainsKey(bottomPanelKeyType1))
        {
            return getNeighborPanel(bottomPanelKeyType1, color, parentDistance, 1);
        }
        int bottomPanelKeyType2 = x * 10000 + (y - 1) * 100 + 5;
        if (currentPanelMap.ContainsKey(bottomPanelKeyType2))
        {
            return getNeighborPanel(bottomPanelKeyType2, color, parentDistance, 1);
        }
        return null;
    }

    /// <summary>
    /// Looks at cell (x, y + 1) for type 2, then 3, then 5, and checks only the first key present.
    /// A found panel gets searchDirection 0.
    /// </summary>
    private GameObject getTopPanel(int x, int y, Color color, int parentDistance)
    {
        int topPanelKeySide = x * 10000 + (y + 1) * 100 + 2;
        if (currentPanelMap.ContainsKey(topPanelKeySide))
        {
            return getNeighborPanel(topPanelKeySide, color, parentDistance, 0);
        }
        int topPanelKeyType1 = x * 10000 + (y + 1) * 100 + 3;
        if (currentPanelMap.ContainsKey(topPanelKeyType1))
        {
            return getNeighborPanel(topPanelKeyType1, color, parentDistance, 0);
        }
        int topPanelKeyType2 = x * 10000 + (y + 1) * 100 + 5;
        if (currentPanelMap.ContainsKey(topPanelKeyType2))
        {
            return getNeighborPanel(topPanelKeyType2, color, parentDistance, 0);
        }
        return null;
    }

    /// <summary>
    /// Compares the neighbor's palette color with the wanted color using Color.Equals, an exact
    /// component match. On a match it records the direction of arrival and a distance one more than
    /// the parent's. It returns the child named Animation rather than the root, so the prefab must
    /// have that child.
    /// </summary>
    private GameObject getNeighborPanel(int neighborKey, Color color, int parentDistance, int direction)
    {

        GameObject child = currentPanelMap[neighborKey];
        PanelController ncon = child.transform.Find("Animation").gameObject.GetComponentInChildren<PanelController>();

        if (color.Equals(colorArray[ncon.colorIdx]))
        {
            ncon.searchDirection = direction;
            ncon.distance = parentDistance + 1;

            return child.transform.Find("Animation").gameObject;
        }

        return null;
    }
}
