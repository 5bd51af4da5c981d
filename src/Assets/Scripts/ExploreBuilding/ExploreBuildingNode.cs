/*
 * Drives the track-building panel of an explore page: a scroll list of special rail pieces plus
 * fixed control buttons that ask ExploreManager to create rail pieces, delete the current one, or
 * run. Whether a button is usable is stored only in its Image alpha (1 when usable, 0.2 when not),
 * and each click handler reads that alpha back before acting. RefreshDisableComponents recomputes
 * those alphas and the up/down/turn icons from the rail's current slope status, the page's radius
 * setting and a list of banned pieces. Init must run first, because every other method relies on
 * the page and scroll content it caches.
 */
using UnityEngine;
using System.Collections;
using Miroza.UI;
using UnityEngine.UI;
using System.Collections.Generic;


public class ExploreBuildingNode : Node
{
    /// <summary>
    /// Cached in Init from ParentPage; holds the shared radius setting that every create, icon and
    /// disable decision branches on.
    /// </summary>
    private ExplorePage m_MainPage;
    /// <summary>
    /// Content object of the special-piece scroll list; each child is one piece button whose name
    /// is also the component name passed to TryCreateComponent.
    /// </summary>
    GameObject m_ScrollViewContent;

    [Header("延时时间")]
    public float m_delayTime = 2f;
    [Header("间隔时间")]
    public float m_spanTime = 0.3f;

    /// <summary>
    /// Radius-dependent icons: the ChangeRadius and turn icons are swapped in SetRadiusSprite, and
    /// the up/down icons, including the "Turn" variants shown when leaving a slope, are swapped in
    /// RefreshDisableComponents.
    /// </summary>
    public Sprite m_BigRadiusSprite;
    public Sprite m_SmallRadiusSprite;
    public Sprite m_BigTurn;
    public Sprite m_SmallTurn;
    public Sprite m_BigUp;
    public Sprite m_BigUpTurn;
    public Sprite m_SmallUp;
    public Sprite m_SmallUpTurn;
    public Sprite m_BigDown;
    public Sprite m_BigDownTurn;
    public Sprite m_SmallDown;
    public Sprite m_SmallDownTurn;
    /// <summary>
    /// True once a press on Delete has already deleted through the coroutine, so the release must
    /// not delete again.
    /// </summary>
    bool m_deleteFirst = false;
    /// <summary>
    /// True while Delete is held; the coroutine only schedules another repeat while this is set.
    /// </summary>
    bool m_deleteMore = false;
    /// <summary>
    /// Number of items the scroll view shows before it starts scrolling; recomputed from the screen
    /// aspect on each SetComponentLeftNumber call.
    /// </summary>
    int MinItemNumber = 5;
    const int ItemWidth = 300;
    /// <summary>
    /// Alpha for the "disabled" look; any value at or below 0.5 makes the click handlers treat a
    /// button as unusable.
    /// </summary>
    const float ButtonDisableAlpha = 0.2f;
    /// <summary>
    /// Names of components that may not be placed; only entries with the current radius prefix have
    /// an effect in RefreshDisableComponents.
    /// </summary>
    List<string> m_DisableComponents = new List<string>();
    /// <summary>
    /// Casting ParentPage throws if the parent page is not an ExplorePage. Every child already
    /// under the scroll content gets a click listener here, so items added later are not wired.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);
        m_MainPage = (ExplorePage)ParentPage;
        m_ScrollViewContent = transform.FindChild("Scroll View/Viewport/Content").gameObject;
        foreach (Transform item in m_ScrollViewContent.transform)
        {
            AddSpecialListener(item.gameObject);
        }
        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/GoUp").gameObject, GoUpButtonClick);
        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/TurnLeft").gameObject, TurnLeftButtonClick);
        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/TurnRight").gameObject, TurnRightButtonClick);
        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/GoDown").gameObject, GoDownButtonClick);
        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/Straight").gameObject, StraightButtonClick);

        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/Run").gameObject, RunButtonClick);
        m_MainPage.SetButtonListener(transform.FindChild("ControlButtons/ChangeRadius").gameObject, ChangeRadiusButtonClick);
        // Delete uses press and release instead of a click, so a single tap deletes once while
        // holding repeats.
        UGUIEventListener.Get(transform.FindChild("ControlButtons/Delete").gameObject).onDown = delegate (GameObject go)
        {
            m_deleteMore = true;
            m_deleteFirst = false;
            StartCoroutine(DeleteButtonClick());

        };

        // Releasing before m_delayTime has passed means the coroutine never deleted, so exactly
        // one delete happens here. Releasing later only stops the repeats. StopAllCoroutines stops
        // every coroutine on this component, not just the delete loop.
        UGUIEventListener.Get(transform.FindChild("ControlButtons/Delete").gameObject).onUp = delegate (GameObject go)
        {
            StopAllCoroutines();
            m_deleteMore = false;
            if (!m_deleteFirst)
                DeleteButtonClickNow();
        };
        ResetAudioSound();
    }

    /// <summary>
    /// Sets the "Drop" click sound on every Button below this node, inactive ones included, except
    /// Run, Delete and ChangeRadius.
    /// </summary>
    void ResetAudioSound()
    {
        var buttons = GetComponentsInChildren<Button>(true);
        foreach (var button in buttons)
        {
            if ((button.name != "Run") && (button.name != "Delete") && (button.name != "ChangeRadius"))
            {
                CustomAudioBtn.Get(button.gameObject).m_AudioType = "Drop";
            }
        }
    }

    /// <summary>
    /// The lambda captures obj, so each registered button reports its own name as the component to
    /// create.
    /// </summary>
    void AddSpecialListener(GameObject obj)
    {
        UIUtils.RegisterButton(obj.name, delegate { SpecialButtonClick(obj.name); }, obj.transform.parent);
    }

    /// <summary>
    /// The alpha test reads the state last written by SetSpecialComponentsDisable; a dimmed piece
    /// shows a tip instead of being created.
    /// </summary>
    void SpecialButtonClick(string buttonName)
    {
        if (transform.FindChild("Scroll View/Viewport/Content/" + buttonName).GetComponent<Image>().color.a > 0.5f)
            ExploreManager.Instance.TryCreateComponent(buttonName);
        else
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
    }

    /// <summary>
    /// Up, Down, Left and Right build the component name from the page radius, giving "Small_…" or
    /// "Big_…"; these are the same names RefreshDisableComponents matches against the disabled
    /// list.
    /// </summary>
    void GoUpButtonClick()
    {
        if (transform.FindChild("ControlButtons/GoUp").GetComponent<Image>().color.a > 0.5f)
        {
            if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
            {
                ExploreManager.Instance.TryCreateComponent("Small_Up_Hill");
            }
            else
            {
                ExploreManager.Instance.TryCreateComponent("Big_Up_Hill");
            }
        }
        else
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
    }

    void GoDownButtonClick()
    {
        if (transform.FindChild("ControlButtons/GoDown").GetComponent<Image>().color.a > 0.5f)
        {
            if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
            {
                ExploreManager.Instance.TryCreateComponent("Small_Down_Hill");
            }
            else
            {
                ExploreManager.Instance.TryCreateComponent("Big_Down_Hill");
            }
        }
        else
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
    }

    /// <summary>
    /// Straight has no radius variant, so it ignores the radius setting.
    /// </summary>
    void StraightButtonClick()
    {
        if (transform.FindChild("ControlButtons/Straight").GetComponent<Image>().color.a > 0.5f)
        {
            ExploreManager.Instance.TryCreateComponent("Straight_Line");
        }
        else
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
    }

    void TurnLeftButtonClick()
    {
        if (transform.FindChild("ControlButtons/TurnLeft").GetComponent<Image>().color.a > 0.5f)
        {
            if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
            {
                ExploreManager.Instance.TryCreateComponent("Small_Left_Turn");
            }
            else
            {
                ExploreManager.Instance.TryCreateComponent("Big_Left_Turn");
            }
        }
        else
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
    }

    void TurnRightButtonClick()
    {
        if (transform.FindChild("ControlButtons/TurnRight").GetComponent<Image>().color.a > 0.5f)
        {
            if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
            {
                ExploreManager.Instance.TryCreateComponent("Small_Right_Turn");
            }
            else
            {
                ExploreManager.Instance.TryCreateComponent("Big_Right_Turn");
            }
        }
        else
            ExploreManager.Instance.Tip(ExploreStrings.CannotUseThisRail);
    }

    void RunButtonClick()
    {
        m_MainPage.Run();
    }
    /// <summary>
    /// Press-and-hold loop. The first pass waits m_delayTime (2 s by default), deletes and sets
    /// m_deleteFirst. Each later pass is started after m_spanTime and deletes immediately. Holding
    /// for 2.7 s with defaults gives deletes at 2.0, 2.3 and 2.6 s.
    /// </summary>
    IEnumerator DeleteButtonClick()
    {
        if (!m_deleteFirst)
        {
            yield return new WaitForSeconds(m_delayTime);
            DeleteButtonClickNow();
            m_deleteFirst = true;
        }
        else
        {
            DeleteButtonClickNow();
        }
        if (m_deleteMore)
        {
            yield return new WaitForSeconds(m_spanTime);
            // A fresh coroutine is started for each repeat instead of looping, so
            // StopAllCoroutines in the release handler is what ends the chain.
            StartCoroutine(DeleteButtonClick());
        }
    }
    void DeleteButtonClickNow()
    {
        ExploreManager.Instance.CreateRail.DeleteCurrentComponent();
    }

    /// <summary>
    /// After the radius flips, the icons and the enabled states are rebuilt, because which slope
    /// exits are allowed depends on the radius.
    /// </summary>
    void ChangeRadiusButtonClick()
    {
        if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
        {
            m_MainPage.GetRadiusStatus = ExplorePage.RadiusStatus.Big;
        }
        else
        {
            m_MainPage.GetRadiusStatus = ExplorePage.RadiusStatus.Small;
        }
        SetRadiusSprite();
        RefreshDisableComponents();
    }

    /// <summary>
    /// Only the ChangeRadius and turn icons are set here; the up/down icons depend on the rail
    /// status and are set in RefreshDisableComponents.
    /// </summary>
    public void SetRadiusSprite()
    {
        if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
        {
            transform.FindChild("ControlButtons/ChangeRadius/Image").GetComponent<Image>().sprite = m_SmallRadiusSprite;
            transform.FindChild("ControlButtons/TurnLeft/Image").GetComponent<Image>().sprite = m_SmallTurn;
            transform.FindChild("ControlButtons/TurnRight/Image").GetComponent<Image>().sprite = m_SmallTurn;
        }
        else
        {
            transform.FindChild("ControlButtons/ChangeRadius/Image").GetComponent<Image>().sprite = m_BigRadiusSprite;
            transform.FindChild("ControlButtons/TurnLeft/Image").GetComponent<Image>().sprite = m_BigTurn;
            transform.FindChild("ControlButtons/TurnRight/Image").GetComponent<Image>().sprite = m_BigTurn;
        }
    }

    /// <summary>
    /// A count of zero hides the piece; any other count shows it with that number. The list is then
    /// resized to fit the visible pieces.
    /// </summary>
    public void SetComponentLeftNumber(string name, int number)
    {
        if (number == 0)
        {
            m_ScrollViewContent.transform.FindChild(name).gameObject.SetActive(false);
        }
        else
        {
            if (!m_ScrollViewContent.transform.FindChild(name).gameObject.activeSelf)
            {
                m_ScrollViewContent.transform.FindChild(name).gameObject.SetActive(true);
            }
            m_ScrollViewContent.transform.FindChild(name).GetComponentInChildren<Text>(true).text = number.ToString();
        }
        int activeItemCount = 0;
        //修改列表大小
        foreach (Transform item in m_ScrollViewContent.transform)
        {
            if (item.gameObject.activeSelf)
                activeItemCount++;
        }
        // The visible-item count grows with the screen aspect: Lerp clamps t to 0..1 and the cast
        // truncates. At 4:3 (1.333) t≈0.007, giving 5. At 16:10 (1.6) t≈0.61, giving 6.2, so 6. At
        // 16:9 (1.778) t clamps to 1, giving 7.
        float scale = (float)Screen.width / Screen.height;
        float pageMinItem = Mathf.Lerp(5, 7, (scale - 1.33f) / 0.446f);
        MinItemNumber = (int)pageMinItem;
        // When more pieces are visible than fit, the viewport is capped and the content stays
        // wider, so the list scrolls. With 8 pieces at 16:9 the viewport is 2100 wide and the
        // content 2400. Otherwise both match the piece count exactly.
        if (activeItemCount > MinItemNumber)
        {
            transform.FindChild("Scroll View").GetComponent<RectTransform>().sizeDelta = new Vector2(ItemWidth * MinItemNumber, 330);
            m_ScrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemWidth * activeItemCount, 300);
        }
        else
        {
            transform.FindChild("Scroll View").GetComponent<RectTransform>().sizeDelta = new Vector2(ItemWidth * activeItemCount, 330);
            m_ScrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemWidth * activeItemCount, 300);
        }
    }
    /// <summary>
    /// Dims or restores every special piece and its first child together; the alpha set here is
    /// what SpecialButtonClick tests.
    /// </summary>
    public void SetSpecialComponentsDisable(bool useable)
    {
        foreach (Transform item in m_ScrollViewContent.transform)
        {
            if (useable)
            {
                item.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                item.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            else
            {
                item.GetComponent<Image>().color = new Color(1, 1, 1, ButtonDisableAlpha);
                item.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, ButtonDisableAlpha);
            }
        }
    }
    /// <summary>
    /// A non-empty list replaces the held reference, so the caller's list object is stored rather
    /// than copied. A null or empty argument empties the held list instead.
    /// </summary>
    public void SetDisableComponents(List<string> coms)
    {
        if (coms != null && coms.Count > 0)
        {
            m_DisableComponents = coms;
        }
        else
        {
            m_DisableComponents.Clear();
        }
        RefreshDisableComponents();
    }
    /// <summary>
    /// Does nothing unless an ExploreManager exists and is in Building status. When it runs, it
    /// first resets every control button to usable and then applies restrictions in order: the turn
    /// buttons start disabled, the rail status rules follow, then the disabled list. Later steps
    /// can only disable more, except that Straight turns the turn buttons back on.
    /// </summary>
    public void RefreshDisableComponents()
    {
        if (ExploreManager.Instance)
        {
            if (ExploreManager.Instance.m_Status == ExploreManager.ExploreStatus.Building)
            {
                foreach (Transform item in transform.FindChild("ControlButtons"))
                {
                    item.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    item.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                }
                ChangeCommonButtonInteractable(false, "TurnRight");
                ChangeCommonButtonInteractable(false, "TurnLeft");
                // On a slope, continuing the same direction is blocked. Reversing is allowed only
                // with the matching radius, shown with a "Turn" icon: Down30 and Up30 need the
                // Small radius, while Down60 and Up60 need Big. NotFlat blocks both. A status not
                // listed here leaves up/down usable and turns blocked.
                switch (ExploreManager.Instance.CreateRail.m_RailStatus)
                {
                    case ExploreCreateRail.RailStatus.Down30:
                        ChangeCommonButtonInteractable(false, "GoDown");
                        if (m_MainPage.GetRadiusStatus != ExplorePage.RadiusStatus.Small)
                        {
                            ChangeCommonButtonInteractable(false, "GoUp");
                        }
                        else
                        {
                            transform.FindChild("ControlButtons/GoUp/Image").GetComponent<Image>().sprite = m_SmallDownTurn;
                        }
                        break;
                    case ExploreCreateRail.RailStatus.Down60:
                        ChangeCommonButtonInteractable(false, "GoDown");
                        if (m_MainPage.GetRadiusStatus != ExplorePage.RadiusStatus.Big)
                        {
                            ChangeCommonButtonInteractable(false, "GoUp");
                        }
                        else
                        {
                            transform.FindChild("ControlButtons/GoUp/Image").GetComponent<Image>().sprite = m_BigDownTurn;
                        }
                        break;
                    case ExploreCreateRail.RailStatus.Up30:
                        ChangeCommonButtonInteractable(false, "GoUp");
                        if (m_MainPage.GetRadiusStatus != ExplorePage.RadiusStatus.Small)
                        {
                            ChangeCommonButtonInteractable(false, "GoDown");
                        }
                        else
                        {
                            transform.FindChild("ControlButtons/GoDown/Image").GetComponent<Image>().sprite = m_SmallUpTurn;
                        }
                        break;
                    case ExploreCreateRail.RailStatus.Up60:
                        ChangeCommonButtonInteractable(false, "GoUp");
                        if (m_MainPage.GetRadiusStatus != ExplorePage.RadiusStatus.Big)
                        {
                            ChangeCommonButtonInteractable(false, "GoDown");
                        }
                        else
                        {
                            transform.FindChild("ControlButtons/GoDown/Image").GetComponent<Image>().sprite = m_BigUpTurn;
                        }
                        break;
                    case ExploreCreateRail.RailStatus.NotFlat:
                        ChangeCommonButtonInteractable(false, "GoUp");
                        ChangeCommonButtonInteractable(false, "GoDown");
                        break;
                    // Only on straight track are turns allowed, and the plain up/down icons for
                    // the current radius are restored.
                    case ExploreCreateRail.RailStatus.Straight:
                        ChangeCommonButtonInteractable(true, "TurnRight");
                        ChangeCommonButtonInteractable(true, "TurnLeft");

                        if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
                        {
                            transform.FindChild("ControlButtons/GoUp/Image").GetComponent<Image>().sprite = m_SmallUp;
                            transform.FindChild("ControlButtons/GoDown/Image").GetComponent<Image>().sprite = m_SmallDown;
                        }
                        else
                        {
                            transform.FindChild("ControlButtons/GoUp/Image").GetComponent<Image>().sprite = m_BigUp;
                            transform.FindChild("ControlButtons/GoDown/Image").GetComponent<Image>().sprite = m_BigDown;
                        }
                        break;
                }
                // The banned list is filtered by the current radius, so a banned "Big_Up_Hill"
                // does not block GoUp while Small is selected.
                if (m_MainPage.GetRadiusStatus == ExplorePage.RadiusStatus.Small)
                {
                    foreach (string item in m_DisableComponents)
                    {
                        switch (item)
                        {
                            case "Small_Down_Hill":
                                ChangeCommonButtonInteractable(false, "GoDown");
                                break;
                            case "Small_Up_Hill":
                                ChangeCommonButtonInteractable(false, "GoUp");
                                break;
                            case "Small_Left_Turn":
                                ChangeCommonButtonInteractable(false, "TurnLeft");
                                break;
                            case "Small_Right_Turn":
                                ChangeCommonButtonInteractable(false, "TurnRight");
                                break;
                        }
                    }
                }
                else
                {
                    foreach (string item in m_DisableComponents)
                    {
                        switch (item)
                        {
                            case "Big_Down_Hill":
                                ChangeCommonButtonInteractable(false, "GoDown");
                                break;
                            case "Big_Up_Hill":
                                ChangeCommonButtonInteractable(false, "GoUp");
                                break;
                            case "Big_Left_Turn":
                                ChangeCommonButtonInteractable(false, "TurnLeft");
                                break;
                            case "Big_Right_Turn":
                                ChangeCommonButtonInteractable(false, "TurnRight");
                                break;
                        }
                    }
                }
                // Icons may have just been swapped to sprites of another size, so each button's
                // icon is resized to its sprite.
                foreach (Transform item in transform.FindChild("ControlButtons"))
                {
                    if (item.childCount > 0)
                    {
                        item.GetChild(0).GetComponent<Image>().SetNativeSize();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Expects a child named "Image" under the button, and sets the button and its icon to the same
    /// alpha.
    /// </summary>
    void ChangeCommonButtonInteractable(bool interactable, string buttonName)
    {
        string path = "ControlButtons/" + buttonName;
        if (interactable)
        {
            transform.FindChild(path).GetComponent<Image>().color = new Color(1, 1, 1, 1);
            transform.FindChild(path + "/Image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            transform.FindChild(path).GetComponent<Image>().color = new Color(1, 1, 1, ButtonDisableAlpha);
            transform.FindChild(path + "/Image").GetComponent<Image>().color = new Color(1, 1, 1, ButtonDisableAlpha);
        }
    }
}
