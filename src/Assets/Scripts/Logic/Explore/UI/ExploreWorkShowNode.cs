/*
 * Drives a two-mode gallery of screenshot works. In MyShow it lists the local player's works from
 * ExploreLikeNode.MyUserData; in OtherShow it lists other players, taken from
 * ExploreLikeNode.UserDatasList or from this node's own search results. Both modes share one grid
 * of nine cloned buttons in _workBtnView, and a click opens _myPanel or _otherPanel and sets
 * _workOpen, which the back button, Refresh and the pull-to-refresh tip logic all read. Likes,
 * player records and search results arrive in HttpConnection callbacks that update the UserData
 * objects in place, save through LikeSaveData and then redraw. Images missing on disk are
 * downloaded by coroutines on ParentPage, and their cached local names are written back into the
 * work data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using LitJson;
using Miroza.UI;

public class ExploreWorkShowNode : Node, IExtraAsset
{

    /// <summary>
    /// Chooses the behaviour of Open, Refresh, OpenWork, CloseWork and Close, so CurrentStatus must
    /// be set before Open is called.
    /// </summary>
    public enum ShowStatus
    {
        MyShow,
        OtherShow,
    }

    private ShowStatus _showStatus;
    /// <summary>
    /// True while a detail panel is showing. While it is true, BtnBack closes the panel instead of
    /// the node, and RefreshOther also rebuilds the panel.
    /// </summary>
    private bool _workOpen;

    public Sprite _defaultTexture;
    public ScrollRect _workBtnView;
    /// <summary>
    /// The nine buttons cloned by CreateBtns. In MyShow they hold the player's works; in OtherShow
    /// they hold one work per user.
    /// </summary>
    private List<Transform> _workBtns;
    /// <summary>
    /// In MyShow this is the index of the open work in MyUserData.WorkDatas. In OtherShow it is the
    /// index of the selected user in _userDatasList.
    /// </summary>
    private int _currentWorkBtnIndex;

    public ScrollRect _otherBtnView;
    private List<Transform> _otherBtns;
    /// <summary>
    /// Index of the work shown large in the other-player panel. It is set only by
    /// LoadOtherLargeTexture and is read by liking and by RefreshLikeCount.
    /// </summary>
    private int _currentOtherBtnIndex;

    public Transform _myPanel;
    public Transform _otherPanel;
    /// <summary>
    /// Marker child that LoadOtherLargeTexture reparents onto whichever small button is selected.
    /// </summary>
    private Transform _otherPrompt;
    /// <summary>
    /// Gate against rapid paging. OnClickTurn clears it, and OpenMyWork sets it again one frame
    /// later.
    /// </summary>
    private bool _loadMyLarge = true;
    /// <summary>
    /// Set by LearnOtherWork and cleared by BackFromLearn. While it is set, Close keeps the search
    /// state so the same user index is still valid on return.
    /// </summary>
    private bool _learnOtherState = false;
    /// <summary>
    /// Optional callback taken from Init's first argument. RefreshPlayerData passes it the selected
    /// user's RecordData.
    /// </summary>
    private Action<string> _showOtherExplore;
    private bool _isRequestingPlayerData = false;
    /// <summary>
    /// Pull-to-refresh latch. OnChange sets it once the list is dragged past _refreshDistance, and
    /// UpdateTipText acts on it and clears it when the list settles back.
    /// </summary>
    private bool _tryRefrshOtherWork = false;

    private bool _isSearching = false;
    private int _searchCount = 0;

    /// <summary>
    /// Returns one pair of strings. Init hands it, together with this transform, to
    /// ExtraAssetsUtils.AddExtraAssets, and the second string is a path under the other panel's
    /// learn button.
    /// </summary>
    public StructUtils.Tuple<string, string>[] GetExtraAssets()
    {
        var list = new List<StructUtils.Tuple<string, string>>{
            new StructUtils.Tuple<string, string>("FrameworkEx/Module/Explore/LearnImage", "OtherPanel/Right/BtnLearn/LearnImage")
        };
        return list.ToArray();
    }

    public ShowStatus CurrentStatus
    {
        get { return _showStatus; }
        set { _showStatus = value; }
    }
    /// <summary>
    /// The position inside each user's WorkDatas that OtherShow shows on the grid and opens first.
    /// It comes from ExploreLikeNode.
    /// </summary>
    private int _defaultIndex
    {
        get { return ParentPage.GetNode<ExploreLikeNode>()._defaultIndex; }
    }

    private UserData _myUserData
    {
        get { return ParentPage.GetNode<ExploreLikeNode>().MyUserData; }
        set { ParentPage.GetNode<ExploreLikeNode>().MyUserData = value; }
    }
    /// <summary>
    /// Resolves to _searchDataList while a search is active, and to the shared list otherwise.
    /// Every access reads _isSearchState at that moment, so an index stored earlier, or captured by
    /// an HTTP callback, is applied to whichever list is active when it is used.
    /// </summary>
    private List<UserData> _userDatasList
    {
        get { return _isSearchState ? _searchDataList : ParentPage.GetNode<ExploreLikeNode>().UserDatasList; }
        set { if (_isSearchState) _searchDataList = value; else ParentPage.GetNode<ExploreLikeNode>().UserDatasList = value; }
    }

    /// <summary>
    /// Fixed button count for both grids. Users or works past the ninth get no button.
    /// </summary>
    private readonly int _maxBtnCount = 9;
    private readonly Vector3 _promptPosition = new Vector3(0, 4, 0);

    /// <summary>
    /// Width/height ratio range, about 1.333 to 1.778, used by SetWorkViewSpacing to scale the
    /// horizontal grid spacing against a 2048-wide reference.
    /// </summary>
    private readonly float _defaultRate = 1.3333334f;
    private readonly float _maxRate = 1.7777778f;
    private readonly float _defaultWidth = 2048f;
    private readonly float _defaultSpcaing = 50f;

    private readonly Color _normalColor = new Color(0, 0, 0, 0.4f);
    private readonly Color _likedColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// Content y position that counts as pulled far enough to trigger a refresh in OtherShow.
    /// </summary>
    private readonly int _refreshDistance = -200;

    /// <summary>
    /// Registers every button listener once, so each later Open only redraws.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);

        ExtraAssetsUtils.AddExtraAssets(this.GetExtraAssets(), this.transform);
        this.InitBtn();
        // The optional first argument must be an Action<string> or the cast throws.
        if (args.Length > 0)
            _showOtherExplore = (Action<string>)args[0];
    }

    /// <summary>
    /// Each Open starts on the grid, not a detail panel. MyShow hides search and refetches like
    /// counts from the server; OtherShow shows the search bar.
    /// </summary>
    public override void Open()
    {
        base.Open();
        _workOpen = false;
        this.Refresh();
        if (_showStatus == ShowStatus.MyShow)
        {
            this.HideSearch();
            this.GetAllLikeData();
        }
        else if (_showStatus == ShowStatus.OtherShow)
        {
            this.ShowSearch();
        }
    }

    /// <summary>
    /// Runs every frame so the pull-to-refresh tip follows the scroll position after layout has
    /// moved.
    /// </summary>
    private void LateUpdate()
    {
        this.UpdateTipText();
    }

    public override void Refresh()
    {
        base.Refresh();
        if (_showStatus == ShowStatus.MyShow)
        {
            this.RefreshMy();
        }
        else if (_showStatus == ShowStatus.OtherShow)
        {
            this.RefreshOther();
        }
    }

    /// <summary>
    /// Hides only the current mode's title. Search input and results are cleared unless the node is
    /// closing to show another player's record.
    /// </summary>
    public override void Close(bool destroy = false)
    {
        if (_showStatus == ShowStatus.MyShow)
        {
            this.transform.Find("Title/MyTitle").gameObject.SetActive(false);
        }
        else if (_showStatus == ShowStatus.OtherShow)
        {
            this.transform.Find("Title/OtherTitle").gameObject.SetActive(false);
        }
        this.ExitSearch(_learnOtherState);
        base.Close(destroy);
    }

    /// <summary>
    /// ExploreLikeNode.RefreshEvent is static, so the handler is added only while this object is
    /// enabled and removed on disable. Without the removal, a disabled node would still redraw and
    /// stay referenced.
    /// </summary>
    private void OnEnable()
    {
        ExploreLikeNode.RefreshEvent += Refresh;
    }

    private void OnDisable()
    {
        ExploreLikeNode.RefreshEvent -= Refresh;
    }

    /// <summary>
    /// Builds both button grids and wires every static button. The work grid's spacing must be set
    /// before it is populated.
    /// </summary>
    private void InitBtn()
    {
        UIUtils.RegisterButton("BtnBack", () =>
        {
            if (!_workOpen)
            {
                this.Close();
            }
            else
            {
                this.CloseWork();
            }
        }, this.transform);

        //Work
        this.SetWorkViewSpacing(_workBtnView);
        this.CreateBtns(ref _workBtns, _workBtnView, OpenWork);
        // Cloned buttons are appended at the end, so the two placeholder children are moved back
        // to the end to keep them after the buttons in layout order.
        _workBtnView.content.Find("Place0").SetAsLastSibling();
        _workBtnView.content.Find("Place1").SetAsLastSibling();

        //My
        UIUtils.RegisterButton("BtnLeft", () => { this.OnClickTurn(true); }, _myPanel);
        UIUtils.RegisterButton("BtnRight", () => { this.OnClickTurn(false); }, _myPanel);
        UIUtils.RegisterButton("BtnDelete", this.DeleteMyWork, _myPanel);
        UIUtils.RegisterButton("BtnShare", this.ShareMyWork, _myPanel);
        UIUtils.RegisterButton("BtnShowName", this.ShowNames, _myPanel);


        // The prompt lives under the other-works viewport until LoadOtherLargeTexture reparents it
        // onto a button.
        _otherPrompt = _otherBtnView.transform.Find("Viewport/Prompt");
        // Scroll changes on the work grid feed OnChange, which only arms the pull-to-refresh
        // latch. The action itself happens in UpdateTipText.
        _workBtnView.onValueChanged.AddListener(OnChange);
        this.CreateBtns(ref _otherBtns, _otherBtnView, LoadOtherLargeTexture);
        UIUtils.RegisterButton("Right/BtnLearn", this.LearnOtherWork, _otherPanel);
        UIUtils.RegisterButton("LargeTexture/BtnLike", this.LikeOtherWork, _otherPanel);

        //leaderboard
        UIUtils.RegisterButton("User/Like/BtnLikeRank", () => { LeaderboardNode.RequestAndOpenLeaderboardofLike(ParentPage); }, _otherPanel);

        InitSearch();
    }

    /// <summary>
    /// Adds spacing in proportion to how wide the page is. On a 2048x1536 page the ratio is 1.333,
    /// so rate is 0 and spacing.x is 2048*50/2048 = 50. On 2048x1152 the ratio is 1.778, so rate is
    /// 1 and spacing.x is 2048*100/2048 = 100. Mathf.Lerp clamps rate to 0..1, so ratios outside
    /// the range add 0 or 50 extra.
    /// </summary>
    private void SetWorkViewSpacing(ScrollRect scroll)
    {
        var spacing = Vector2.zero;
        var size = ParentPage.GetComponent<RectTransform>().sizeDelta;
        //1.3333 ~ 1.7777
        var rate = (size.x / size.y - _defaultRate) / (_maxRate - _defaultRate);
        var addSpacing = Mathf.Lerp(0, _defaultSpcaing, rate);
        spacing.x = size.x * (_defaultSpcaing + addSpacing) / _defaultWidth;

        scroll.content.GetComponent<GridLayoutGroup>().spacing = spacing;
    }

    /// <summary>
    /// Replaces the list with nine clones of the BtnTemp child, and the template itself remains in
    /// the content. Each clone's listener passes its own position in the list.
    /// </summary>
    private void CreateBtns(ref List<Transform> btnList, ScrollRect scroll, Action<int> onclick)
    {
        btnList = new List<Transform>();
        while (btnList.Count < _maxBtnCount)
        {
            var btn = UnityEngine.Object.Instantiate(scroll.content.Find("BtnTemp"), scroll.content);
            btn.localScale = Vector3.one;
            // Copied into a local per iteration, so each lambda captures its own index and not the
            // shared list count.
            var index = btnList.Count;
            btn.GetComponent<Button>().onClick.AddListener(() => { onclick(index); });
            btnList.Add(btn);
        }
    }

    /// <summary>
    /// Records the clicked button before opening. In OtherShow the search bar is hidden while a
    /// user's works are shown.
    /// </summary>
    private void OpenWork(int index)
    {
        _currentWorkBtnIndex = index;
        if (_showStatus == ShowStatus.MyShow)
        {
            this.StartCoroutine(this.OpenMyWork());
        }
        else if (_showStatus == ShowStatus.OtherShow)
        {
            this.HideSearch();
            this.OpenOtherWork();
        }
    }
    /// <summary>
    /// Returns to the grid. MyShow redraws its list; OtherShow only brings back the search bar.
    /// </summary>
    public void CloseWork()
    {
        _workBtnView.gameObject.SetActive(true);
        _workOpen = false;
        if (_showStatus == ShowStatus.MyShow)
        {
            _myPanel.gameObject.SetActive(false);
            this.Refresh();
        }
        else if (_showStatus == ShowStatus.OtherShow)
        {
            _otherPanel.gameObject.SetActive(false);
            this.ShowSearch();
        }
    }


    //MyWork        MyWork       MyWork      MyWork
    private void OpenMyBtn()
    {
        this.transform.Find("ArrowTipAni").gameObject.SetActive(false);
        this.transform.Find("Title/MyTitle").gameObject.SetActive(true);
        this._workBtnView.vertical = false;
        this.SetTipText(string.Empty);

        if (_myUserData.WorkDatas.Count == 0)
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(40055));

        for (int i = 0; i < _workBtns.Count; i++)
        {
            if (i < _myUserData.WorkDatas.Count)
            {
                _workBtns[i].gameObject.SetActive(true);
                string localPath = _myUserData.WorkDatas[i].SmallTextureUrl;
                _workBtns[i].Find("Mask/Texture").GetComponent<Image>().sprite = ExploreLikeUtils.LoadTextureFromLocal<Sprite>(localPath);
                // The label is the part of the local path before its first '@'. A path without '@'
                // is shown whole.
                _workBtns[i].Find("Name").GetComponent<Text>().text = _myUserData.WorkDatas[i].SmallTextureUrl.Split('@')[0];
                this.RefreshWorkLikeCount(i);
            }
            else
            {
                _workBtns[i].Find("Mask/Texture").GetComponent<Image>().sprite = _defaultTexture;
                _workBtns[i].Find("Name").GetComponent<Text>().text = string.Empty;
                _workBtns[i].Find("Count").GetComponent<Text>().text = "0";
                _workBtns[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the work at _currentWorkBtnIndex, or falls back to the grid when the index is out of
    /// range or the list is empty. _loadMyLarge is set again only after one frame has passed, so
    /// paging is limited to once per frame.
    /// </summary>
    private IEnumerator OpenMyWork()
    {
        if (_myUserData.WorkDatas.Count > 0 && _currentWorkBtnIndex < _myUserData.WorkDatas.Count)
        {
            _workOpen = true;
            _workBtnView.gameObject.SetActive(false);
            _myPanel.Find("Count").GetComponent<Text>().text = _myUserData.WorkDatas[_currentWorkBtnIndex].LikeCount.ToString();
            string localPath = _myUserData.WorkDatas[_currentWorkBtnIndex].LargeTextureUrl;
            _myPanel.Find("Mask/Texture").GetComponent<Image>().sprite = ExploreLikeUtils.LoadTextureFromLocal<Sprite>(localPath);
            _myPanel.gameObject.SetActive(true);
        }
        else
        {
            this.CloseWork();
        }

        yield return null;
        _loadMyLarge = true;
    }

    /// <summary>
    /// Pages with wrap-around. With 3 works, left from 0 gives 2 and right from 2 gives 0. With no
    /// works the index becomes 0 either way, and OpenMyWork then closes the panel. A click while
    /// the previous page is still pending shows a floating tip instead.
    /// </summary>
    private void OnClickTurn(bool left)
    {
        if (_loadMyLarge)
        {
            _loadMyLarge = false;
            var workCount = _myUserData.WorkDatas.Count;
            if (left)
            {
                // The pre-decrement changes the field before the test, so the expression only
                // overrides it when the result went below zero.
                _currentWorkBtnIndex = ((--_currentWorkBtnIndex) < 0) ? Mathf.Max(0, workCount - 1) : _currentWorkBtnIndex;
            }
            else
            {
                _currentWorkBtnIndex = ((++_currentWorkBtnIndex) > workCount - 1) ? 0 : _currentWorkBtnIndex;
            }
            this.StartCoroutine(this.OpenMyWork());
        }
        else
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5001));
        }
    }

    /// <summary>
    /// Asks for confirmation before deleting, and acts only on OK. After deletion the index is
    /// reset to 0 if it now points past the end. For example, deleting index 2 of 3 leaves 2 works,
    /// so the index becomes 0. If nothing remains, OpenMyWork closes the panel.
    /// </summary>
    private void DeleteMyWork()
    {
        PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(5004),
            (PromptManager.Result result) =>
            {
                if (result == PromptManager.Result.OK)
                {
                    ParentPage.GetNode<ExploreLikeNode>().DeleteWorkData(_myUserData.WorkDatas[_currentWorkBtnIndex].Symbol, true);
                    var workCount = _myUserData.WorkDatas.Count;
                    _currentWorkBtnIndex = ((_currentWorkBtnIndex > workCount - 1)) ? 0 : _currentWorkBtnIndex;
                    this.StartCoroutine(this.OpenMyWork());
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5003));
                }
            });
    }

    /// <summary>
    /// Reads both local images of the open work as Texture2D and passes them to a newly added
    /// ShareNode, with an empty completion callback.
    /// </summary>
    private void ShareMyWork()
    {
        string localTextPath = _myUserData.WorkDatas[_currentWorkBtnIndex].SmallTextureUrl;
        var thumbTex = ExploreLikeUtils.LoadTextureFromLocal<Texture2D>(localTextPath);
        localTextPath = _myUserData.WorkDatas[_currentWorkBtnIndex].LargeTextureUrl;
        var contentTex = ExploreLikeUtils.LoadTextureFromLocal<Texture2D>(localTextPath);

        var shareNode = (ShareNode)ParentPage.AddNode<ShareNode>(true, false);
        shareNode.FillShareArgs(contentTex, thumbTex, () => { });
        shareNode.Open();
    }

    private void ShowNames()
    {

    }

    private void RefreshMy()
    {
        this.OpenMyBtn();
    }

    /// <summary>
    /// Asks the server for like data on the player's works and updates each affected button as its
    /// entry is applied.
    /// </summary>
    private void GetAllLikeData()
    {
        this.RequestGetAllLike(RefreshWorkLikeCount);
    }

    /// <summary>
    /// Works past the ninth have no button and are skipped. The open detail panel's count is
    /// updated too when it shows that work.
    /// </summary>
    private void RefreshWorkLikeCount(int index)
    {
        if (index < _workBtns.Count)
        {
            _workBtns[index].Find("Count").GetComponent<Text>().text = _myUserData.WorkDatas[index].LikeCount.ToString();
            if (_workOpen && index == _currentWorkBtnIndex)
            {
                _myPanel.Find("Count").GetComponent<Text>().text = _myUserData.WorkDatas[_currentWorkBtnIndex].LikeCount.ToString();
            }
        }
    }


    /// <summary>
    /// Runs only on success. Each returned entry is matched to a local work by its idx, and
    /// unmatched entries are logged and skipped. For a match it overwrites LikeCount, replaces
    /// LikeNames when a nick array is present, and calls refresh with the local index.
    /// LikeSaveData.Save runs once, after the whole array.
    /// </summary>
    private void RequestGetAllLike(Action<int> refresh = null)
    {
        var response = new HttpResponse((bool done, bool success, JsonData data, JsonData parameters) =>
        {
            if (success)
            {
                var infos = data["infos"];
                if (infos.IsArray)
                {
                    for (int i = 0; i < infos.Count; i++)
                    {
                        // int.Parse throws when idx is missing or not a number.
                        var idx = int.Parse(infos[i].TryGetString("idx"));
                        int workIndex = ParentPage.GetNode<ExploreLikeNode>().FindIndexInUserDate(_myUserData.WorkDatas, idx);
                        if (workIndex != -1)
                        {
                            _myUserData.WorkDatas[workIndex].LikeCount = int.Parse(infos[i].TryGetString("cnt"));
                            var nicks = infos[i]["nick"];
                            if (nicks.IsArray)
                            {
                                _myUserData.WorkDatas[workIndex].LikeNames.Clear();
                                for (int j = 0; j < nicks.Count; j++)
                                {
                                    _myUserData.WorkDatas[workIndex].LikeNames.Add(nicks[j].ToString());
                                }
                            }

                            if (refresh != null)
                            {
                                refresh(workIndex);
                            }
                        }
                        else
                        {
                            LogManager.Log("RequestGetAllLike这不是我的记录");
                        }
                    }
                    LikeSaveData.Save();
                }
            }
        });
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetAllLikeScreenshotInfo, response);
    }

    //Other       Other       Other       Other
    private void OpenOtherBtn()
    {
        this.transform.Find("ArrowTipAni").gameObject.SetActive(true);
        this.transform.Find("Title/OtherTitle").gameObject.SetActive(true);
        this._workBtnView.vertical = true;

        for (int i = 0; i < _workBtns.Count; i++)
        {
            if (i < _userDatasList.Count)
            {
                if (_defaultIndex < _userDatasList[i].WorkDatas.Count)
                {
                    _workBtns[i].gameObject.SetActive(true);
                    this.LoadWorkBtnTexture(i, _defaultIndex);
                    _workBtns[i].Find("Count").GetComponent<Text>().text = _userDatasList[i].WorkDatas[_defaultIndex].LikeCount.ToString();

                    _workBtns[i].Find("Name").GetComponent<Text>().text = _userDatasList[i].Name;
                    // Skips the reset below, which handles both missing users and users too short
                    // for _defaultIndex.
                    continue;
                }
                else
                {
                    LogManager.Log(string.Format("The index[{0}] is out of workdata length in userlist[{1}] ", _defaultIndex, i));
                }
            }

            _workBtns[i].Find("Mask/Texture").GetComponent<Image>().sprite = _defaultTexture;
            _workBtns[i].Find("Name").GetComponent<Text>().text = string.Empty;
            _workBtns[i].Find("Count").GetComponent<Text>().text = "0";
            _workBtns[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the selected user's works only when the user exists and has at least one work;
    /// otherwise it only logs. The large image starts at _defaultIndex, which also sets
    /// _currentOtherBtnIndex before RefreshLikeCount reads it.
    /// </summary>
    private void OpenOtherWork()
    {
        if (_currentWorkBtnIndex < _userDatasList.Count && _userDatasList[_currentWorkBtnIndex].WorkDatas.Count > 0)
        {
            _workOpen = true;
            _workBtnView.gameObject.SetActive(false);
            this.transform.Find("ArrowTipAni").gameObject.SetActive(false);

            this.LoadOtherLargeTexture(_defaultIndex);
            this.LoadOtherAllSmallTexture();
            this.RefreshLikeCount();

            _otherPanel.Find("User/Name").GetComponent<Text>().text = _userDatasList[_currentWorkBtnIndex].Name;
            _otherPanel.Find("Right/Count").GetComponent<Text>().text = _userDatasList[_currentWorkBtnIndex].UserLikeCount.ToString();
            var layout = _otherBtnView.content.GetComponent<GridLayoutGroup>();
            var counts = _userDatasList[_currentWorkBtnIndex].WorkDatas.Count;
            // Sizes the content to fit all rows. For example, a 200 cell height, 20 spacing and 3
            // works give a height of 660. It counts every work, even though only nine buttons
            // exist.
            _otherBtnView.content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, (layout.cellSize.y + layout.spacing.y) * counts);
            _otherPanel.gameObject.SetActive(true);
            // Resets the vertical scrollbar to 1 so a newly opened user doesn't inherit the
            // previous scroll position.
            _otherBtnView.transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>().value = 1f;
        }
        else
        {
            LogManager.Log("其他玩家数据错误，WorkData数量为0或者index超出UserList范围。");
        }
    }

    /// <summary>
    /// Reopens the same user after the record view returns. This relies on Close having kept the
    /// search list while _learnOtherState was set.
    /// </summary>
    public void BackFromLearn()
    {
        this.OpenWork(_currentWorkBtnIndex);
        _learnOtherState = false;
    }

    /// <summary>
    /// Redraws the grid, and also the open panel so data changed by an event shows there too.
    /// </summary>
    private void RefreshOther()
    {
        this.OpenOtherBtn();
        if (_workOpen)
        {
            this.OpenOtherWork();
        }
    }


    /// <summary>
    /// Likes the work currently shown large for the selected user.
    /// </summary>
    private void LikeOtherWork()
    {
        this.RequestLikeScreenshot(_currentWorkBtnIndex, _currentOtherBtnIndex, RefreshLikeCount);
    }

    /// <summary>
    /// Shows the large work's like count, colours the heart white when liked and translucent black
    /// otherwise, and shows the user's TotalLikes. It does nothing if the selected work index is
    /// out of range.
    /// </summary>
    private void RefreshLikeCount()
    {
        if (_currentOtherBtnIndex < _userDatasList[_currentWorkBtnIndex].WorkDatas.Count)
        {
            string count = _userDatasList[_currentWorkBtnIndex].WorkDatas[_currentOtherBtnIndex].LikeCount.ToString();
            _otherPanel.Find("LargeTexture/Count").GetComponent<Text>().text = count;
            if (_userDatasList[_currentWorkBtnIndex].WorkDatas[_currentOtherBtnIndex].IsLiked)
            {
                _otherPanel.Find("LargeTexture/BtnLike/Xin").GetComponent<Image>().color = _likedColor;
            }
            else
            {
                _otherPanel.Find("LargeTexture/BtnLike/Xin").GetComponent<Image>().color = _normalColor;
            }
            int totalLikes = _userDatasList[_currentWorkBtnIndex].TotalLikes;
            _otherPanel.Find("User/Like/Count").GetComponent<Text>().text = totalLikes.ToString();
        }
    }

    /// <summary>
    /// On timeout it only logs and returns without refreshing. On success it updates the counts
    /// locally by one rather than reading them from the server, marks the work liked, raises the
    /// user's TotalLikes, saves and redraws. On failure it maps msg_id to a log or a floating tip.
    /// </summary>
    private void RequestLikeScreenshot(int index0, int index1, System.Action refresh)
    {
        var response = new HttpResponse((bool done, bool success, JsonData data, JsonData parameters) =>
        {
            if (!done)
            {
                LogManager.Log("RequestLikeScreenshot链接超时");
                return;
            }

            if (success)
            {
                _userDatasList[index0].WorkDatas[index1].LikeCount += 1;
                _userDatasList[index0].WorkDatas[index1].IsLiked = true;
                _userDatasList[index0].TotalLikes += 1;
                LikeSaveData.SaveList();
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5008));
                if (refresh != null)
                {
                    refresh();
                }
            }
            else
            {
                // msg_id defaults to "1" when absent, so int.Parse gets a number and the chain
                // falls through without a message.
                if (int.Parse(data.TryGetString("msg_id", "1")) == 3003)
                {
                    LogManager.Log("RequestLikeScreenshot截屏不存在");
                }
                else if (int.Parse(data.TryGetString("msg_id", "1")) == 3004)
                {
                    LogManager.Log("RequestLikeScreenshot截屏已被删除");
                }
                else if (int.Parse(data.TryGetString("msg_id", "1")) == 3005)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5009));
                }
            }

        });

        // Indexes are read here at call time, but inside the callback they are applied to
        // whichever list is active when the response arrives.
        var uuid = _userDatasList[index0].UUID;
        var texId = _userDatasList[index0].WorkDatas[index1].TextureIndex.ToString();
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_LikeScreenshot, response, uuid, texId);
    }

    /// <summary>
    /// Colour for a like-user control, using the same two colours as the work heart.
    /// </summary>
    public Color LikeUserColor()
    {
        if (_userDatasList[_currentWorkBtnIndex].IsLikedUser)
        {
            return _likedColor;
        }
        return _normalColor;
    }

    /// <summary>
    /// Likes the selected user as a whole and calls back after a successful response.
    /// </summary>
    public void LikeUser(System.Action callback)
    {
        this.RequestLikeData(_currentWorkBtnIndex, callback);
    }

    /// <summary>
    /// Same flow as RequestLikeScreenshot, but per user. Success adds one to both UserLikeCount and
    /// TotalLikes and marks the user liked.
    /// </summary>
    private void RequestLikeData(int index, System.Action refresh)
    {
        var response = new HttpResponse((bool done, bool success, JsonData data, JsonData parameters) =>
        {
            if (!done)
            {
                LogManager.Log("RequestLikeScreenshot链接超时");
                return;
            }

            if (success)
            {
                _userDatasList[index].UserLikeCount += 1;
                _userDatasList[index].IsLikedUser = true;
                _userDatasList[index].TotalLikes += 1;
                LikeSaveData.SaveList();
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5008));
                if (refresh != null)
                {
                    refresh();
                }
            }
            else
            {
                if (int.Parse(data.TryGetString("msg_id", "1")) == 3000)
                {
                    LogManager.Log("RequestLikeScreenshot得分小于数据库存储");
                }
                else if (int.Parse(data.TryGetString("msg_id", "1")) == 3005)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5009));
                }
            }

        });

        var uuid = _userDatasList[index].UUID;
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_LikeData, response, uuid);
    }

    /// <summary>
    /// Marks the node as leaving for a record view. The record is then fetched if it is not yet
    /// cached on the user, and forwarded to _showOtherExplore.
    /// </summary>
    private void LearnOtherWork()
    {
        _learnOtherState = true;
        string recordData = _userDatasList[_currentWorkBtnIndex].RecordData;
        if (string.IsNullOrEmpty(recordData))
        {
            this.RequestGetPlayerData(_currentWorkBtnIndex, RefreshPlayerData);
        }
        else
        {
            RefreshPlayerData(_currentWorkBtnIndex);
        }
    }

    /// <summary>
    /// Forwards only when the response's index is still the selected user, so a late reply for a
    /// previous selection is dropped.
    /// </summary>
    private void RefreshPlayerData(int index)
    {
        if (index == _currentWorkBtnIndex)
        {
            string recordData = _userDatasList[index].RecordData;
            if (_showOtherExplore != null)
            {
                _showOtherExplore(recordData);
            }
        }
    }

    /// <summary>
    /// Allows one fetch at a time, and extra calls while one is pending are ignored, not queued.
    /// The busy flag is cleared on timeout, success and failure, so a failed request doesn't block
    /// later ones. On success the record is cached on the user and saved.
    /// </summary>
    private void RequestGetPlayerData(int index, Action<int> refresh)
    {
        if (_isRequestingPlayerData)
        {
            return;
        }
        _isRequestingPlayerData = true;
        var response = new HttpResponse((bool done, bool success, JsonData data, JsonData parameters) =>
        {
            if (!done)
            {
                LogManager.Log("RequestGetPlayerData链接超时");
                _isRequestingPlayerData = false;
                return;
            }

            if (success)
            {
                _userDatasList[index].RecordData = data.TryGetString("data");
                LikeSaveData.SaveList();
                if (refresh != null)
                {
                    refresh(index);
                }
            }
            else
            {
                LogManager.Log("RequestGetPlayerData服务器错误");
            }

            _isRequestingPlayerData = false;
        });

        var uuid = _userDatasList[index].UUID;
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetPlayerData, response, uuid);
    }

    /// <summary>
    /// Returns null when the selected index is past the active list, for example after a search
    /// returned fewer users.
    /// </summary>
    public UserData GetCurrentUserData()
    {
        if (_currentWorkBtnIndex < _userDatasList.Count)
        {
            return _userDatasList[_currentWorkBtnIndex];
        }
        return null;
    }

    /// <summary>
    /// Index comes from a small-button click or from _defaultIndex and is ignored when past the
    /// user's works. It shows the placeholder at once and moves the prompt to the chosen button.
    /// The image is then taken from disk or downloaded.
    /// </summary>
    private void LoadOtherLargeTexture(int index)
    {
        if (index < _userDatasList[_currentWorkBtnIndex].WorkDatas.Count)
        {
            //load
            _otherPanel.Find("LargeTexture/Mask/Texture").GetComponent<Image>().sprite = _defaultTexture;

            _currentOtherBtnIndex = index;
            _otherPrompt.SetParent(_otherBtns[_currentOtherBtnIndex]);
            _otherPrompt.localPosition = _promptPosition;

            string localPath = _userDatasList[_currentWorkBtnIndex].WorkDatas[_currentOtherBtnIndex].LargeTextureUrl;
            if (!ExploreLikeUtils.HaveLocalTexture(localPath))
            {
                var name = ExploreLikeUtils.HttpTexture2DName(_currentWorkBtnIndex, _currentOtherBtnIndex, ExploreLikeUtils.TextureType.Large);
                // Hosted on ParentPage, so deactivating this node's own object does not stop the
                // download.
                ParentPage.StartCoroutine(ExploreLikeUtils.LoadTexture2DFromWWW(localPath, name, RefreshOtherLargeTexture));
            }
            else
            {
                this.RefreshOtherLargeTexture(_currentWorkBtnIndex, _currentOtherBtnIndex);
            }
        }
    }

    /// <summary>
    /// Download callback. It applies only if the same user and work are still selected. The first
    /// time, the remote URL is replaced by the local cache name and saved, so later loads find the
    /// file on disk.
    /// </summary>
    private void RefreshOtherLargeTexture(int index0, int index1)
    {
        if (index0 == _currentWorkBtnIndex && index1 == _currentOtherBtnIndex)
        {
            var path = ExploreLikeUtils.HttpTexture2DName(index0, index1, ExploreLikeUtils.TextureType.Large);
            if (!ExploreLikeUtils.HaveLocalTexture(_userDatasList[index0].WorkDatas[index1].LargeTextureUrl))
            {
                _userDatasList[index0].WorkDatas[index1].LargeTextureUrl = path;
                LikeSaveData.SaveList();
            }
            _otherPanel.Find("LargeTexture/Mask/Texture").GetComponent<Image>().sprite = ExploreLikeUtils.LoadTextureFromLocal<Sprite>(path);
            RefreshLikeCount();
        }
    }

    /// <summary>
    /// Resets all nine small buttons to the placeholder, shows one per existing work, hides the
    /// rest, and loads each image from disk or the network.
    /// </summary>
    private void LoadOtherAllSmallTexture()
    {
        for (int i = 0; i < _otherBtns.Count; i++)
        {
            _otherBtns[i].Find("Mask/Texture").GetComponent<Image>().sprite = _defaultTexture;
            if (i < _userDatasList[_currentWorkBtnIndex].WorkDatas.Count)
            {
                if (!_otherBtns[i].gameObject.activeSelf)
                {
                    _otherBtns[i].gameObject.SetActive(true);
                }
                //load
                string localPath = _userDatasList[_currentWorkBtnIndex].WorkDatas[i].SmallTextureUrl;
                if (!ExploreLikeUtils.HaveLocalTexture(localPath))
                {
                    var name = ExploreLikeUtils.HttpTexture2DName(_currentWorkBtnIndex, i, ExploreLikeUtils.TextureType.Small);
                    ParentPage.StartCoroutine(ExploreLikeUtils.LoadTexture2DFromWWW(localPath, name, RefreshOtherSmallTexture));
                }
                else
                {
                    this.RefreshOtherSmallTexture(_currentWorkBtnIndex, i);
                }
            }
            else
            {
                _otherBtns[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unlike the large image, only the user index is checked, because every visible small button
    /// belongs to that user.
    /// </summary>
    private void RefreshOtherSmallTexture(int index0, int index1)
    {
        if (index0 == _currentWorkBtnIndex)
        {
            var path = ExploreLikeUtils.HttpTexture2DName(index0, index1, ExploreLikeUtils.TextureType.Small);
            if (!ExploreLikeUtils.HaveLocalTexture(_userDatasList[index0].WorkDatas[index1].SmallTextureUrl))
            {
                _userDatasList[index0].WorkDatas[index1].SmallTextureUrl = path;
                LikeSaveData.SaveList();
            }
            _otherBtns[index1].Find("Mask/Texture").GetComponent<Image>().sprite = ExploreLikeUtils.LoadTextureFromLocal<Sprite>(path);
        }
    }

    /// <summary>
    /// Loads the grid image for user index0's work index1. The result lands on grid button index0.
    /// </summary>
    private void LoadWorkBtnTexture(int index0, int index1)
    {
        string localPath = _userDatasList[index0].WorkDatas[index1].SmallTextureUrl;
        if (!ExploreLikeUtils.HaveLocalTexture(localPath))
        {
            var name = ExploreLikeUtils.HttpTexture2DName(index0, index1, ExploreLikeUtils.TextureType.Small);
            ParentPage.StartCoroutine(ExploreLikeUtils.LoadTexture2DFromWWW(localPath, name, RefreshWorkBtnTexture));
        }
        else
        {
            this.RefreshWorkBtnTexture(index0, index1);
        }
    }

    /// <summary>
    /// The index1 check guards against the user's work list having shrunk before the download
    /// finished. The local cache name is stored the first time, as in RefreshOtherLargeTexture.
    /// </summary>
    private void RefreshWorkBtnTexture(int index0, int index1)
    {
        if (index1 < _userDatasList[index0].WorkDatas.Count)
        {
            var path = ExploreLikeUtils.HttpTexture2DName(index0, index1, ExploreLikeUtils.TextureType.Small);
            if (!ExploreLikeUtils.HaveLocalTexture(_userDatasList[index0].WorkDatas[index1].SmallTextureUrl))
            {
                _userDatasList[index0].WorkDatas[index1].SmallTextureUrl = path;
                LikeSaveData.SaveList();
            }
            _workBtns[index0].Find("Mask/Texture").GetComponent<Image>().sprite = ExploreLikeUtils.LoadTextureFromLocal<Sprite>(path);
        }
    }

    /// <summary>
    /// Arms the pull-to-refresh latch when the content is dragged below -200 and no refresh
    /// cooldown is running. It never clears the latch itself.
    /// </summary>
    private void OnChange(Vector2 v)
    {
        if (ExploreLikeNode.RefreshDelayTime > 0)
            return;

        if (!_tryRefrshOtherWork)
        {
            if (_workBtnView.content.localPosition.y < _refreshDistance)
            {
                _tryRefrshOtherWork = true;
            }
        }
    }

    /// <summary>
    /// Each frame in OtherShow with the grid showing, this picks the tip. It is empty at rest, a
    /// cooldown countdown while RefreshDelayTime is positive, a release prompt once the threshold
    /// is passed, and a pull prompt otherwise. When the latch is armed and the content is back
    /// within 1 unit of rest, it searches again or reloads the shared list and clears the latch.
    /// </summary>
    private void UpdateTipText()
    {
        if (_showStatus == ShowStatus.OtherShow && !_workOpen)//显示时展开其他作品列表
        {
            if (Mathf.Abs(_workBtnView.content.localPosition.y) < 1f)
            {
                this.SetTipText(string.Empty);
            }
            else
            {
                if (ExploreLikeNode.RefreshDelayTime > 0)
                {
                    this.transform.Find("ArrowTipAni").gameObject.SetActive(false);
                    var tip = string.Format(LocalizationConfig.Instance.GetStringById(5011, (int)ExploreLikeNode.RefreshDelayTime));
                    this.SetTipText(tip);
                }
                else if (_tryRefrshOtherWork || _workBtnView.content.localPosition.y < _refreshDistance)
                {
                    this.SetTipText(LocalizationConfig.Instance.GetStringById(5013));
                }
                else
                {
                    this.transform.Find("ArrowTipAni").gameObject.SetActive(true);
                    this.SetTipText(LocalizationConfig.Instance.GetStringById(5012));
                }
            }

            if (_tryRefrshOtherWork)
            {
                if (Mathf.Abs(_workBtnView.content.localPosition.y) < 1f)
                {
                    // In search mode a pull repeats the search, and repeating the same name raises
                    // the search count sent to the server.
                    if (_isSearchState)
                    {
                        this.OnSearchFromNet();
                    }
                    else
                    {
                        this.RefreshUserList();
                    }
                    _tryRefrshOtherWork = false;
                }
            }
        }
    }

    private void SetTipText(string tip)
    {
        _workBtnView.transform.Find("Viewport/TipText").GetComponent<Text>().text = tip;
    }

    /// <summary>
    /// Reloads the shared user list through ExploreLikeNode and redraws via ExploreLikeNode.Refresh
    /// when done.
    /// </summary>
    private void RefreshUserList()
    {
        ParentPage.GetNode<ExploreLikeNode>().RequestOtherUserData(ParentPage.GetNode<ExploreLikeNode>().Refresh);
    }


    /// <summary>
    /// Name that the search refuses, compared after the input has been lowercased.
    /// </summary>
    private string _inValidName { get { return ParentPage.GetNode<ExploreLikeNode>()._defaultName; } }
    private Transform _search;
    private InputField _searchInput;
    private string _tempSearchName = string.Empty;
    private List<UserData> _searchDataList = new List<UserData>();
    /// <summary>
    /// Decides whether _userDatasList reads the search results or the shared list.
    /// </summary>
    private bool _isSearchState = false;
    /// <summary>
    /// Each edit of the search field goes through MiscUtils.NickNameLengthCheck on the field.
    /// </summary>
    private void InitSearch()
    {
        _search = this.transform.Find("Search");

        _searchInput = _search.Find("InputField").GetComponent<InputField>();
        _searchInput.onValueChanged.AddListener((string a) => { MiscUtils.NickNameLengthCheck(_searchInput); });
        UIUtils.RegisterButton("BtnClear", this.OnClearInputText, _search);
        UIUtils.RegisterButton("BtnSearch", this.OnSearchFromNet, _search);
    }

    /// <summary>
    /// Enters search mode for any non-empty text, even before validation, and zeroes the refresh
    /// cooldown. Empty text redraws with the shared list. The refused name shows a tip, and other
    /// valid names search only when no search is pending. The same lowercased name as last time
    /// sends searchCount 1, 2 and so on, while a new name restarts at 0.
    /// </summary>
    private void OnSearchFromNet()
    {
        _isSearchState = !string.IsNullOrEmpty(_searchInput.text);
        ExploreLikeNode.RefreshDelayTime = 0;
        string text = _searchInput.text.ToLower();
        if (string.IsNullOrEmpty(text))
        {
            this.Refresh();

        }
        else if (text == _inValidName)
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5014));
        }
        else if (MiscUtils.IsValidNickName(text) && !_isSearching)
        {
            _isSearching = true;
            if (text == _tempSearchName)
            {
                _searchCount++;
            }
            else
            {
                _tempSearchName = text;
                _searchCount = 0;
            }
            // The callback redraws and releases _isSearching whether or not the request succeeded.
            this.RequestSearchData(_tempSearchName, _searchCount, (bool success) =>
            {
                this.Refresh();
                _isSearching = false;
            });
        }
    }

    /// <summary>
    /// Clears the remembered name as well, so the next search restarts its count at 0.
    /// </summary>
    private void OnClearInputText()
    {
        _searchInput.text = string.Empty;
        _tempSearchName = string.Empty;
        _searchCount = 0;
    }

    /// <summary>
    /// Leaves search mode and drops results, except when closing to view another player's record.
    /// </summary>
    private void ExitSearch(bool learnState = false)
    {
        if (!learnState)
        {
            this.OnClearInputText();
            _searchDataList.Clear();
            _isSearchState = false;
        }
    }

    private void ShowSearch()
    {
        _search.gameObject.SetActive(true);
    }

    private void HideSearch()
    {
        _search.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears previous results as soon as any response arrives, so a failed search leaves an empty
    /// list. On success it builds a UserData per returned player, with one WorkData per screenshot,
    /// and sorts works and users by their own ordering. Known msg_id values show a tip naming the
    /// searched nick, and refresh is always called with the success flag.
    /// </summary>
    private void RequestSearchData(string nickName, int searchCount, Action<bool> refresh)
    {
        var response = new HttpResponse((bool done, bool success, JsonData data, JsonData parameters) =>
        {
            _searchDataList.Clear();
            if (success)
            {
                string suffix = data.TryGetString("thumbnail_suffix");
                string staticHost = data.TryGetString("static_server");
                string uploadFolder = data.TryGetString("upload_folder");
                string screenshotFolder = data.TryGetString("screenshot_folder");
                var otherDatas = data["other_data"];
                if (otherDatas.IsArray)
                {
                    for (int i = 0; i < otherDatas.Count; i++)
                    {
                        UserData userData = new UserData();
                        userData.UUID = otherDatas[i].TryGetString("u");
                        userData.Name = otherDatas[i].TryGetString("n");
                        userData.TotalLikes = int.Parse(otherDatas[i].TryGetString("c"));
                        userData.Ranking = int.Parse(otherDatas[i].TryGetString("r"));
                        userData.UserLikeCount = int.Parse(otherDatas[i].TryGetString("d"));
                        userData.IsLikedUser = int.Parse(otherDatas[i].TryGetString("l")) == 0 ? false : true;
                        // The folder is built from the UUID. For a ten-character UUID "abcdefghij"
                        // this gives uploadFolder/ij/def/abcdefghij/screenshotFolder. The UUID
                        // must have at least seven characters for these Substring calls.
                        string path = string.Format("{0}/{1}/{2}/{3}/{4}", uploadFolder,
                            userData.UUID.Substring(userData.UUID.Length - 2), userData.UUID.Substring(userData.UUID.Length - 7, 3),
                            userData.UUID, screenshotFolder);

                        var screenshots = otherDatas[i]["s"];
                        if (screenshots.IsArray)
                        {
                            for (int j = 0; j < screenshots.Count; j++)
                            {
                                WorkData work = new WorkData();
                                work.TextureIndex = int.Parse(screenshots[j].TryGetString("i"));
                                // The small image inserts the suffix before ".jpg". With name s1
                                // and suffix _t the small file is s1_t.jpg and the large one is
                                // s1.jpg.
                                work.SmallTextureUrl = string.Format("{0}/{1}/{2}{3}.jpg", staticHost, path, screenshots[j].TryGetString("n"), suffix);
                                work.LargeTextureUrl = string.Format("{0}/{1}/{2}.jpg", staticHost, path, screenshots[j].TryGetString("n"));
                                // Any non-zero flag counts as liked.
                                work.IsLiked = int.Parse(screenshots[j].TryGetString("l")) == 0 ? false : true;
                                work.LikeCount = int.Parse(screenshots[j].TryGetString("c"));
                                userData.WorkDatas.Add(work);
                            }
                            userData.WorkDatas.Sort();
                        }
                        _searchDataList.Add(userData);
                    }
                    _searchDataList.Sort();
                }
            }
            else
            {
                if (int.Parse(data.TryGetString("msg_id", "1")) == 2005)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5015, nickName));
                }
                else if (int.Parse(data.TryGetString("msg_id", "1")) == 3003)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5016, nickName));
                }
            }

            if (refresh != null)
                refresh(success);
        });
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetSearchData, response, nickName, searchCount.ToString());
    }
}
