/*
 * Drives one prop button in the build bar. When a drag starts in edit mode and the count text is
 * positive, it clones the prefab that has the button's name and puts the clone under the preset or
 * real orbital list. The clone follows the touch during the drag. On release it is either
 * destroyed over the delete zone or snapped onto a nearby orbital, and in the second case the
 * count drops by one. The static currentProp holds the prop being dragged. The static helpers
 * compute a prop's two end (adsorb) points and build its supports.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class RollercoasterPlay3Prop : MonoBehaviour
{
    public static GameObject currentProp = null;
    public Transform orbitalPrefabList;
    public Transform realOrbitalList;
    public Transform presetOrbitalList;
    public GameObject deletePropUI;
    public static int propIndex = 0;
    public Text number;
    public Text propName;

    private bool isDeleteProp = false;

    void Start()
    {
        // Starting a drag while the eraser is active switches back to edit mode and flips both
        // toggles, so a prop can be dragged straight from eraser mode. int.Parse throws if the
        // count text is not an integer.
        UGUIEventListener.Get(gameObject).onDragStart = delegate (GameObject a)
        {
            if (RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.erase)
            {
                RollercoasterPlay3GameManagerNode.instance.playingStatu = GameState.edit;
                RollercoasterPlay3GameManagerNode.instance.btnPaintBrush.GetComponent<Toggle>().isOn = true;
                RollercoasterPlay3GameManagerNode.instance.btnEraser.GetComponent<Toggle>().isOn = false;
            }
            if (RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.edit && int.Parse(number.text) > 0)
            {
                deletePropUI.SetActive(true);
                // The prefab list needs a child whose name matches this button exactly, because
                // Find matches by name and a missing match throws here.
                currentProp = Instantiate(orbitalPrefabList.Find(gameObject.name).gameObject);
			 
                //If edit mode
                if (RollercoasterPlay3GameManagerNode.instance.isEditor) { 
                    // isEditor decides the parent: the preset list in editor mode, the real
                    // orbital list otherwise.
                    currentProp.transform.SetParent(presetOrbitalList);
                } else {
                    currentProp.transform.SetParent(realOrbitalList);
                }
                // propIndex is static and shared by every prop button, so the clones get distinct
                // numbered names such as "Loop_3" across all buttons.
                currentProp.name = gameObject.name + "_" + (++propIndex);
                // SetParent keeps the world transform by default, which can change the local
                // scale, so the scale is reset after reparenting.
                currentProp.transform.localScale = Vector3.one;
			 
                // Other UI is hidden while dragging; onDragEnd shows it again.
                RollercoasterPlay3GameManagerNode.instance.DisableOrDisplayUI(false);
            }
        };

        UGUIEventListener.Get(gameObject).onDrag = delegate (GameObject a)
        {
            // Nothing moves unless onDragStart created a prop, so drags that began with a zero
            // count or outside edit mode are ignored.
            if (RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.edit && currentProp)
            {

                currentProp.transform.position = (Vector3)InputUtils.GetTouchPosition();
                // Dropping below the delete zone's y marks the prop for deletion. Color.black
                // gives a fully opaque zone, and Color.black * 0.5f gives the same black at alpha
                // 0.5 as the idle look.
                if (currentProp.transform.position.y < deletePropUI.transform.position.y)
                {
                    deletePropUI.GetComponent<Image>().color = Color.black;
                    isDeleteProp = true;
                }
                else
                {
                    deletePropUI.GetComponent<Image>().color = Color.black * 0.5f;
                    isDeleteProp = false;
                }
            }
        };


        // isDeleteProp keeps the value set by the last onDrag call, so the result of the final
        // drag frame decides whether the prop is deleted.
        UGUIEventListener.Get(gameObject).onDragEnd = delegate (GameObject a)
        {
            if (RollercoasterPlay3GameManagerNode.instance.playingStatu == GameState.edit && currentProp)
            {
                RollercoasterPlay3GameManagerNode.instance.DisableOrDisplayUI(true);
                deletePropUI.SetActive(false);
                if (isDeleteProp)
                {
                    Destroy(currentProp);
                }
                else
                {
                    Vector2 orbitalStartPoint = Vector2.zero;
                    Vector2 orbitalEndPoint = Vector2.zero;

                    // Round orbitals take their end points from their rect and get child 3 shown.
                    // Other props take rotated end points and get supports built under them.
                    if (gameObject.tag == RollercoasterPlay3Tool.tag_roundOrbital)
                    {
                        orbitalStartPoint = GetRoundOrbitalAdsorbPoint(currentProp, 1);
                        orbitalEndPoint = GetRoundOrbitalAdsorbPoint(currentProp, 2);
                        currentProp.transform.GetChild(3).gameObject.SetActive(true);
                        PropAdsorb(orbitalStartPoint, orbitalEndPoint);
                    }
				 
                    else
                    {
                        orbitalStartPoint = GetPropAdsorbPoint(currentProp, 1);
                        orbitalEndPoint = GetPropAdsorbPoint(currentProp, 2);
                        PropAdsorb(orbitalStartPoint, orbitalEndPoint);
                        RollercoasterPlay3Prop.CreatePropBracket(currentProp, RollercoasterPlay3Orbital.instance.bracketListGb);
                    }
                    // Clearing currentProp stops later drag events from moving this prop. The
                    // count is only reduced for props that are kept, so a deleted prop costs
                    // nothing.
                    currentProp = null;
                    number.text = (int.Parse(number.text) - 1).ToString();
                }
            }
        };
    }

    //创建道具下的支架
    public static void CreatePropBracket(GameObject prop, Transform parent)
    {
        // Width of child 0 in world units (rect width times canvas scale). Each child of the prop
        // is one segment of that width.
        float childScaleToWorld = prop.transform.GetChild(0).GetComponent<RectTransform>().rect.width * RollercoasterPlay3GameManagerNode.pageCanvasScale;
        int createBracketNum = 0;   //记录创建了几个垂直支架（count）（==1）
        GameObject newVerticalBracket = null;
        // Tries one vertical support per child from index 1 onward, at start.x + w * (2i - 1.5).
        // With w = 10 and start.x = 0 the supports go at x = 5, 25 and 45. CreateVerticalBracket
        // can return null, in which case nothing is counted. On even i, a diagonal support joins
        // the new support to the sibling just before it under parent.
        for (int i = 1; i < prop.transform.childCount; ++i)
        {
            // 画Y轴原来的支架（verticalBracket）
            GameObject oldVerticalBracket = RollercoasterPlay3Orbital.instance.CreateVerticalBracket(
                                        GetPropAdsorbPoint(prop, 1).x + childScaleToWorld * (i * 2 - 1.5f), parent, prop);
            if (oldVerticalBracket != null)
            {
                newVerticalBracket = oldVerticalBracket;
                createBracketNum++;
                // 画斜支架（oblique）
                if (i % 2 == 0) //i为偶数
                {
                    RollercoasterPlay3Orbital.instance.CreateObliquelBracket(newVerticalBracket,
                        parent.GetChild(newVerticalBracket.transform.GetSiblingIndex() - 1).gameObject, parent);
                }
            }
        }

        //画第1个（前面有东西遮挡）
        if (createBracketNum == 1)
        {
            // The single support that was created is replaced by one under the prop's centre x.
            Destroy(newVerticalBracket);
            newVerticalBracket = RollercoasterPlay3Orbital.instance.CreateVerticalBracket(prop.transform.position.x, parent, prop);
        }
	 
    }


    #region 道具吸附
    /// <summary>
    /// Asks the orbital for a snap target near the start point, and a zero vector means no target.
    /// The prop is moved by the offset so its start point lands on the target. Example: start (100,
    /// 50) and target (104, 48) move it by (4, -2). The end point is tried only when the start
    /// point finds nothing.
    /// </summary>
    void PropAdsorb(Vector2 orbitalStartPoint, Vector2 orbitalEndPoint)
    {
        Vector2 nextAdsorbPoint = RollercoasterPlay3Orbital.instance.GetCurrentAdsorbPoint(orbitalStartPoint);

        if (nextAdsorbPoint != Vector2.zero)
        {
            currentProp.transform.position += (Vector3)((nextAdsorbPoint - orbitalStartPoint));
        }
        else
        {
            nextAdsorbPoint = RollercoasterPlay3Orbital.instance.GetCurrentAdsorbPoint(orbitalEndPoint);
            if (nextAdsorbPoint != Vector2.zero)
            {
                currentProp.transform.position += (Vector3)((nextAdsorbPoint - orbitalEndPoint));
            }
        }
    }

    /// <summary>
    /// Both points sit at the bottom of the rect, raised by half the track height, at the left and
    /// right edges. Any place other than 1 gives the right point. Example: centre (0, 0), width
    /// 200, height 100, track height 10 gives (-100, -45) and (100, -45).
    /// </summary>
    public static Vector2 GetRoundOrbitalAdsorbPoint(GameObject roundOrbital, int place)
    {
        float orbitalWidth = roundOrbital.GetComponent<RectTransform>().rect.width * RollercoasterPlay3GameManagerNode.pageCanvasScale;
        float orbitalHeight = roundOrbital.GetComponent<RectTransform>().rect.height * RollercoasterPlay3GameManagerNode.pageCanvasScale;

        float adsorbPoint1X = roundOrbital.transform.position.x - orbitalWidth * 0.5f;
        float adsorbPoint1Y = roundOrbital.transform.position.y - orbitalHeight * 0.5f + RollercoasterPlay3Orbital.instance.orbitalHeight * 0.5f;
        float adsorbPoint2X = roundOrbital.transform.position.x + orbitalWidth * 0.5f;

        if (place == 1) //起点（左边）
        {
            return new Vector2(adsorbPoint1X, adsorbPoint1Y);
        }
        else
        {
            return new Vector2(adsorbPoint2X, adsorbPoint1Y);
        }
    }

    /// <summary>
    /// The end points lie along the direction returned for the z rotation, at half a child width
    /// times the child count from the centre. Example: child width 20, scale 1 and 3 children put
    /// them 30 units either side.
    /// </summary>
    public static Vector2 GetPropAdsorbPoint(GameObject prop, int place)
    {
        Vector2 normalized = RollercoasterPlay3Orbital.GetNormalized(prop.transform.localEulerAngles.z);
        float childScaleToWorld = prop.transform.GetChild(0).GetComponent<RectTransform>().rect.width * 0.5f * RollercoasterPlay3GameManagerNode.pageCanvasScale;

        if (place == 1) //起点
        {
            return (Vector2)prop.transform.position - normalized * childScaleToWorld * prop.transform.childCount;
        }
        else //终点
        {
            return (Vector2)prop.transform.position + normalized * childScaleToWorld * prop.transform.childCount;
        }
    }
    #endregion
}
