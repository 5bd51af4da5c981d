/*
 * Drives a like panel with two parts: the player's own show, and a carousel of other users' works
 * that rotates by itself or by horizontal drag. Open loads the cached user list (or fetches it
 * over HTTP), and Refresh loads each user's first thumbnail into the carousel masks. Shared
 * screenshots are first stored locally in the Upload state. CheckUpload, repeated from Init,
 * uploads one of them at a time and resends pending server deletions. Server responses update
 * _myUserData and are followed by LikeSaveData.Save calls. The static RefreshDelayTime counts down
 * after each fetch.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Miroza.UI;

public class ExploreLikeNode : Node, IExtraAsset {

    public Transform _myShow;
    public Transform _otherShow;
    [Header("数据保存期限(分钟)")]
    public int _maxMinute = 120;
    [Header("定时更新缓存事件(秒)")]
    public int _httpUpdateTime = 3;
    [Header("手动更新延时(秒)")]
    public float _delayTime = 10;
    /// <summary>
    /// Set to _delayTime after a successful fetch and counted down to 0 by DecreaseDelayTime.
    /// </summary>
    public static float RefreshDelayTime;
    /// <summary>
    /// Work slot used for a user's carousel thumbnail and displayed like count.
    /// </summary>
    public readonly int _defaultIndex = 0;

    public readonly string _defaultName = "游戏小伙伴";
    private readonly string _defaultLikeCount = "99";

    private bool _dragState;
    private bool _begin;
    private List<Transform> _maskList = new List<Transform>();
    private List<Image> _pointList = new List<Image>();
    /// <summary>
    /// Carousel position, wrapped into 0.._maskList.Count-1 and also used as the user index for
    /// name, count and thumbnail.
    /// </summary>
    private int _currentMaskIndex;
    /// <summary>
    /// Vector2.zero means "no drag recorded"; UpdateMask uses these as flags as well as positions.
    /// </summary>
    private Vector2 _beginPosition = Vector2.zero;
    private Vector2 _endPosition = Vector2.zero;
    /// <summary>
    /// Seconds left before the next automatic advance, reset to _autoTimeSpan on every advance and
    /// while a drag is in progress.
    /// </summary>
    private float _autoTime;
    /// <summary>
    /// Added per second to animation progress, so a mask transition lasts about 0.1 s.
    /// </summary>
    private readonly float _changeSpeed = 10;
    /// <summary>
    /// Minimum horizontal drag, in GetTouchPosition units, that counts as a swipe.
    /// </summary>
    private readonly float _dragDistane = 10;
    private readonly float _autoTimeSpan = 2;
    /// <summary>
    /// True while an upload request is in flight; cleared by the request's finish callback.
    /// </summary>
    private bool _isChecking;
    private Coroutine _delayCoroutine;
    private UserData _myUserData = new UserData();
    private List<UserData> _userDatasList = new List<UserData>();
    private readonly int _getOtherDataChanel = 2000;
    /// <summary>
    /// Maximum number of the player's own works that ShareImageLike accepts.
    /// </summary>
    private readonly int _maxWorkDataLength = 9;

    /// <summary>
    /// Asks for the PlayerLike asset to be placed at MyShow/PlayerLike, where RefreshLikeDataCount
    /// looks up its text.
    /// </summary>
    public StructUtils.Tuple<string, string>[] GetExtraAssets() {
        return new StructUtils.Tuple<string, string>[] {
            new StructUtils.Tuple<string, string>("FrameworkEx/Module/Explore/PlayerLike","MyShow/PlayerLike"),
        };
    }

    public UserData MyUserData {
        get {
            return _myUserData;
        }
        set {
            _myUserData = value;
        }
    }

    public List<UserData> UserDatasList {
        get {
            return _userDatasList;
        }
        set {
            _userDatasList = value;
        }
    }

    public static event Action RefreshEvent;

    #region GameLogic

    public override void Init(params object[] args) {
        base.Init(args);
        // Extra assets are added before InitMyShow, whose RefreshLikeDataCount reads a child of
        // the added asset.
        ExtraAssetsUtils.AddExtraAssets(GetExtraAssets(), transform);

        InitMyShow();
        InitOtherShow();

        // Polls by method name, so renaming CheckUpload requires updating this string and the one
        // in Close.
        InvokeRepeating("CheckUpload", _httpUpdateTime, _httpUpdateTime);
    }

    public override void Open() {
        base.Open();
        OpenHttpData();
    }

    private void LateUpdate() {
        // Runs the carousel every frame after Update.
        UpdateMask();
    }

    public override void Refresh() {
        base.Refresh();

        RefreshAllTexture();
    }

    public override void Close(bool destroy = false) {
        if (destroy) {
            // A non-destroying Close leaves the upload/delete polling running.
            CancelInvoke("CheckUpload");
        }
        base.Close(destroy);
    }

    #endregion

    #region Controls

    private void InitMyShow() {
        // Replaces the default _myUserData with saved data before the like count is shown.
        _myUserData = LikeSaveData.Load(0);
        RefreshMyRanking();
        RefreshLikeDataCount();

        UIUtils.RegisterButton("BtnShow", () => { ParentPage.GetNode<ExploreWorkShowNode>().CurrentStatus = ExploreWorkShowNode.ShowStatus.MyShow; ParentPage.GetNode<ExploreWorkShowNode>().Open(); }, _myShow);
        UIUtils.RegisterButton("BtnRanking", () => { LeaderboardNode.RequestAndOpenLeaderboardofLike(ParentPage); }, _myShow);
    }

    private void InitOtherShow() {
        // Drag start and end only record touch positions; UpdateMask acts on them in the next
        // LateUpdate.
        UGUIEventListener.Get(_otherShow.Find("BtnMask").gameObject).onDragStart = delegate {
            _dragState = true;
            _beginPosition = InputUtils.GetTouchPosition(0);
        };
        UGUIEventListener.Get(_otherShow.Find("BtnMask").gameObject).onDragEnd = delegate {
            _dragState = false;
            _endPosition = InputUtils.GetTouchPosition(0);
        };
        UGUIEventListener.Get(_otherShow.Find("BtnMask").gameObject).onClick = delegate {
            // Ignored while a drag is flagged; with no users loaded, a floating tip is shown
            // instead of opening the work page.
            if (!_dragState) {
                if (_userDatasList.Count > 0) {
                    ParentPage.GetNode<ExploreWorkShowNode>().CurrentStatus = ExploreWorkShowNode.ShowStatus.OtherShow;
                    ParentPage.GetNode<ExploreWorkShowNode>().Open();
                } else {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3058), null);
                }
            }
        };

        _maskList.Clear();
        var maskParent = _otherShow.Find("Mask");
        for (int i = 0; i < maskParent.childCount; i++) {
            _maskList.Add(maskParent.GetChild(i));
        }
        // Reversed so index 0 is the last child, which in UGUI draws on top. Point dots are
        // reversed the same way so the indexes match.
        _maskList.Reverse();

        _pointList.Clear();
        var pointParent = _otherShow.Find("Point");
        for (int i = 0; i < pointParent.childCount; i++) {
            _pointList.Add(pointParent.GetChild(i).GetComponent<Image>());
        }
        _pointList.Reverse();

        // Enables UpdateMask only after both lists are filled.
        _begin = true;
    }

    private void SetOtherBtnData(int index = 0) {
        // An index with no matching user shows the placeholder name and like count.
        if (index < _userDatasList.Count) {
            _otherShow.Find("Name").GetComponent<Text>().text = _userDatasList[index].Name;
            if (_userDatasList[index].WorkDatas.Count > 0) {
                _otherShow.Find("Count").GetComponent<Text>().text = string.Format("{0}", _userDatasList[index].WorkDatas[_defaultIndex].LikeCount);
            } else {
                _otherShow.Find("Count").GetComponent<Text>().text = "0";
            }
        } else {
            _otherShow.Find("Name").GetComponent<Text>().text = _defaultName;
            _otherShow.Find("Count").GetComponent<Text>().text = _defaultLikeCount;
        }
    }

    /// <summary>
    /// While a drag is recorded, auto-advance is held at _autoTimeSpan. When both ends are
    /// recorded, a horizontal move over _dragDistane steps the carousel and the positions are
    /// cleared. Otherwise the timer counts down and advances every 2 s.
    /// </summary>
    private void UpdateMask() {
        if (!_begin) { return; }

        if (_beginPosition != Vector2.zero) {
            _autoTime = _autoTimeSpan;

            if (_endPosition != Vector2.zero) {
                Vector2 dragDelta = _endPosition - _beginPosition;
                if (Mathf.Abs(dragDelta.x) > _dragDistane) {
                    // Dragging right advances and plays the opening animation on the new index;
                    // for example, with 4 masks, index 3 wraps to 0.
                    if (dragDelta.x > 0) {
                        _currentMaskIndex++;
                        _currentMaskIndex = _currentMaskIndex == _maskList.Count ? 0 : _currentMaskIndex;
                        ParentPage.StartCoroutine(UpdateMaskAnimation(_pointList, _maskList, _currentMaskIndex, _changeSpeed));
                    } else {
                        // Dragging left closes the current mask before stepping back; for example,
                        // index 0 wraps to 3.
                        ParentPage.StartCoroutine(UpdateMaskAnimation(_pointList, _maskList, _currentMaskIndex, _changeSpeed, false));
                        _currentMaskIndex--;
                        _currentMaskIndex = _currentMaskIndex < 0 ? _maskList.Count - 1 : _currentMaskIndex;
                    }
                }

                _beginPosition = Vector2.zero;
                _endPosition = Vector2.zero;
            }
        } else {
            if (_autoTime > 0) {
                _autoTime -= Time.deltaTime;
            } else {
                _autoTime = _autoTimeSpan;
                _currentMaskIndex++;
                _currentMaskIndex = _currentMaskIndex == _maskList.Count ? 0 : _currentMaskIndex;
                ParentPage.StartCoroutine(UpdateMaskAnimation(_pointList, _maskList, _currentMaskIndex, _changeSpeed));
            }
        }

        // Reapplied every frame, so the name and count follow the carousel index even before any
        // swipe.
        SetOtherBtnData(_currentMaskIndex);
    }

    /// <summary>
    /// Resets all dots to white, brings the mask to the top, and animates fillAmount. Opening runs
    /// 0 to 1 and highlights the dot at maskIndex. Closing runs 1 to 0, highlights the previous dot
    /// (index 0 wraps to the last), and finally sends the mask to the bottom. fillAmount ends at 1
    /// in both cases.
    /// </summary>
    private IEnumerator UpdateMaskAnimation(List<Image> pointList, List<Transform> maskList, int maskIndex, float speed, bool open = true) {
        for (int i = 0; i < pointList.Count; i++) {
            pointList[i].color = Color.white;
        }
        maskList[maskIndex].SetAsLastSibling();
        if (open) {
            maskList[maskIndex].GetComponent<Image>().fillAmount = 0;
            pointList[maskIndex].color = Color.yellow;
        } else {
            maskList[maskIndex].GetComponent<Image>().fillAmount = 1;
            var pointIndex = maskIndex - 1;
            pointIndex = pointIndex < 0 ? pointList.Count - 1 : pointIndex;
            pointList[pointIndex].color = Color.yellow;
        }
        float progress = 0;
        // At speed 10 and 60 fps, progress reaches 1 after about six frames.
        while (progress < 1) {
            progress += Time.deltaTime * speed;
            if (open) {
                maskList[maskIndex].GetComponent<Image>().fillAmount = Mathf.Lerp(0f, 1f, progress);
            } else {
                maskList[maskIndex].GetComponent<Image>().fillAmount = Mathf.Lerp(1f, 0f, progress);
            }
            yield return null;
        }
        maskList[maskIndex].GetComponent<Image>().fillAmount = 1;
        if (!open) {
            maskList[maskIndex].SetAsFirstSibling();
        }
    }

    /// <summary>
    /// The like count is always requested. connect = true discards the cache and forces a server
    /// fetch, as does an empty cache. Otherwise the cached list is shown at once and the countdown
    /// restarts from the current RefreshDelayTime without resetting it.
    /// </summary>
    private void OpenHttpData(bool connect = false) {
        // 请求点赞总数
        RequestLikeDataCount(RefreshLikeDataCount);

        if (connect) {
            _userDatasList = new List<UserData>();
        } else {
            _userDatasList = LikeSaveData.LoadList(_maxMinute);
        }
        if (_userDatasList.Count == 0) {
            RequestOtherUserData(Refresh);
        } else {
            Refresh();
            if (_delayCoroutine != null) { ParentPage.StopCoroutine(_delayCoroutine); }
            _delayCoroutine = ParentPage.StartCoroutine(DecreaseDelayTime());
        }
    }

    /// <summary>
    /// 刷新排行按钮
    /// </summary>
    private void RefreshMyRanking() {
    }

    /// <summary>
    /// 请求排名
    /// </summary>
    /// <param name="refresh"></param>
    private void RequestGetLikeRank(Action refresh) {
        // On failure, neither the ranking nor the callback is touched. int.Parse throws if "rank"
        // is not an integer.
        HttpResponse response = delegate (bool done, bool success, JsonData data, JsonData parameters) {
            if (success) {
                _myUserData.Ranking = int.Parse(data.TryGetString("rank"));
                LikeSaveData.Save(null);

                if (refresh != null) { refresh(); }
            }
        };

        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetLikeRank, response);
    }

    private void RefreshLikeDataCount() {
        _myShow.Find("PlayerLike/PlayerLike/Text").GetComponent<Text>().text = string.Format("{0}", _myUserData.UserLikeCount);
    }

    private void RequestLikeDataCount(Action refresh) {
        HttpResponse response = delegate (bool done, bool success, JsonData data, JsonData parameters) {
            if (success) {
                // Updates the player's own like count, then redraws through the callback; failed
                // responses are ignored.
                _myUserData.UserLikeCount = int.Parse(data.TryGetString("count"));
                LikeSaveData.Save(null);

                if (refresh != null) { refresh(); }
            }
        };

        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetLikeDataInfo, response);
    }

    /// <summary>
    /// Only users with at least one work are handled. A thumbnail not found locally is downloaded
    /// under a file name built from (user index, slot), and RefreshMaskTexture runs when it is
    /// stored; a local one is applied at once.
    /// </summary>
    private void RefreshAllTexture() {
        string currentUrl;
        for (int i = 0; i < _userDatasList.Count; i++) {
            if (_defaultIndex < _userDatasList[i].WorkDatas.Count) {
                currentUrl = _userDatasList[i].WorkDatas[_defaultIndex].SmallTextureUrl;
                if (!ExploreLikeUtils.HaveLocalTexture(currentUrl)) {
                    var wwwFileName = ExploreLikeUtils.HttpTexture2DName(i, _defaultIndex, ExploreLikeUtils.TextureType.Small);
                    ParentPage.StartCoroutine(ExploreLikeUtils.LoadTexture2DFromWWW(currentUrl, wwwFileName, RefreshMaskTexture));
                } else {
                    RefreshMaskTexture(i, _defaultIndex);
                }
            }
        }
    }

    private void RefreshMaskTexture(int index0, int index1) {
        // Users beyond the number of masks get no image.
        if (index0 < Mathf.Min(_maskList.Count, _userDatasList.Count)) {
            if (index1 < _userDatasList[index0].WorkDatas.Count) {
                var wwwFileName = ExploreLikeUtils.HttpTexture2DName(index0, index1, ExploreLikeUtils.TextureType.Small);
                // A remote URL is replaced in the record by the local file name and saved. In
                // either case the sprite is read from the index-based file name, not from the
                // stored URL.
                if (!ExploreLikeUtils.HaveLocalTexture(_userDatasList[index0].WorkDatas[index1].SmallTextureUrl)) {
                    _userDatasList[index0].WorkDatas[index1].SmallTextureUrl = wwwFileName;
                    LikeSaveData.Save(null);
                }
                _maskList[index0].GetComponent<Image>().sprite = ExploreLikeUtils.LoadTextureFromLocal<Sprite>(wwwFileName);
            }
        }
    }

    public void RequestOtherUserData(Action refresh = null) {
        // On success, the list is rebuilt from "other_data". Short keys map to UUID, name, totals,
        // ranking, like counts and liked flags, where a nonzero "l" means true. The list is then
        // saved, and the countdown, callback and RefreshEvent follow in that order. Failed
        // responses change nothing.
        HttpResponse response = delegate (bool done, bool success, JsonData data, JsonData parameters) {
            if (success) {
                // 开始填充数据
                _userDatasList.Clear();

                var thumbnailSuffix = data.TryGetString("thumbnail_suffix");
                var staticServer = data.TryGetString("static_server");
                var uploadFolder = data.TryGetString("upload_folder");
                var screenshotFolder = data.TryGetString("screenshot_folder");

                var otherArray = data["other_data"];
                if (otherArray.IsArray) {
                    for (int i = 0; i < otherArray.Count; i++) {
                        var userData = new UserData();
                        userData.UUID = otherArray[i].TryGetString("u");
                        userData.Name = otherArray[i].TryGetString("n");
                        userData.TotalLikes = int.Parse(otherArray[i].TryGetString("c"));
                        userData.Ranking = int.Parse(otherArray[i].TryGetString("r"));
                        userData.UserLikeCount = int.Parse(otherArray[i].TryGetString("d"));
                        userData.IsLikedUser = int.Parse(otherArray[i].TryGetString("l")) == 0 ? false : true;
                        // Builds the per-user folder from the UUID; for a UUID "abcdefghij" the
                        // folder is upload/ij/def/abcdefghij/screenshot. A UUID shorter than 7
                        // characters makes Substring throw.
                        var folderSuffix = string.Format("{0}/{1}/{2}/{3}/{4}", uploadFolder, userData.UUID.Substring(userData.UUID.Length - 2), userData.UUID.Substring(userData.UUID.Length - 7, 3), userData.UUID, screenshotFolder);
                        var screenshotArray = otherArray[i]["s"];
                        if (screenshotArray.IsArray) {
                            for (int j = 0; j < screenshotArray.Count; j++) {
                                var workData = new WorkData();
                                workData.TextureIndex = int.Parse(screenshotArray[j].TryGetString("i"));
                                // The thumbnail adds thumbnail_suffix to the name; the large image
                                // uses the bare name, and both end in ".jpg".
                                workData.SmallTextureUrl = string.Format("{0}/{1}/{2}{3}.jpg", staticServer, folderSuffix, screenshotArray[j].TryGetString("n"), thumbnailSuffix);
                                workData.LargeTextureUrl = string.Format("{0}/{1}/{2}.jpg", staticServer, folderSuffix, screenshotArray[j].TryGetString("n"));
                                workData.IsLiked = int.Parse(screenshotArray[j].TryGetString("l")) == 0 ? false : true;
                                workData.LikeCount = int.Parse(screenshotArray[j].TryGetString("c"));

                                userData.WorkDatas.Add(workData);
                            }
                            userData.WorkDatas.Sort();
                        }
                        _userDatasList.Add(userData);
                    }
                    // Users and their works are ordered by their own comparers before saving, so
                    // carousel indexes follow that order.
                    _userDatasList.Sort();
                    LikeSaveData.SaveList(_userDatasList, true);
                }

                // Starts a fresh delay window of _delayTime seconds after every successful fetch,
                // replacing any running countdown.
                RefreshDelayTime = _delayTime;
                if (_delayCoroutine != null) { ParentPage.StopCoroutine(_delayCoroutine); }
                _delayCoroutine = ParentPage.StartCoroutine(DecreaseDelayTime());
                if (refresh != null) { refresh(); }
                if (RefreshEvent != null) { RefreshEvent(); }
            }
        };

        // The fetch goes through the _getOtherDataChanel channel overload, unlike the other
        // requests.
        HttpConnection.Instance.Request(_getOtherDataChanel, HttpConnection.Instance.Url_Explore_GetSomeOtherData, response);
    }

    private IEnumerator DecreaseDelayTime() {
        // Decrements per frame; the final step can overshoot, so the value is clamped to exactly
        // 0.
        while (RefreshDelayTime > 0) {
            RefreshDelayTime -= Time.deltaTime;
            yield return null;
        }
        RefreshDelayTime = 0;
    }

    public void ShareImageLike(Texture2D data, Texture2D dataThumb, Action callback = null) {
        // Accepts at most _maxWorkDataLength works. A new work is saved locally with both JPEGs in
        // the file cache and marked Upload, so a later CheckUpload sends it.
        if (_myUserData.WorkDatas.Count < _maxWorkDataLength) {
            // The symbol is year-month-day@time-of-day with ':' replaced by '.'. It serves as the
            // work's lookup key and as the prefix of its cached file names.
            string symbol = string.Format("{0}-{1}-{2}@{3}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.TimeOfDay.ToString().Replace(':', '.'));
            var workData = new WorkData();
            workData.Symbol = symbol;
            workData.LargeTextureUrl = string.Format("{0}-large.jpg", symbol);
            workData.SmallTextureUrl = string.Format("{0}-small.jpg", symbol);
            workData.TextureState = WorkData.HttpTextureState.Upload;
            _myUserData.WorkDatas.Add(workData);

            LikeSaveData.Save(_myUserData);
            FileCacheUtils.Store(workData.LargeTextureUrl, data.EncodeToJPG());
            FileCacheUtils.Store(workData.SmallTextureUrl, dataThumb.EncodeToJPG());
            // The tip shows the stored count and the remaining slots; for example, the 3rd share
            // gives {3, 6}.
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5002, new object[] { _myUserData.WorkDatas.Count, _maxWorkDataLength - _myUserData.WorkDatas.Count }));
            if (callback != null) { callback(); }
        } else {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(5005));
        }
    }

    private void RequestUpLoadTexture(string symbol, byte[] binaryData, byte[] thumbnailData, Action finishFunc = null) {
        HttpResponse response = delegate (bool done, bool success, JsonData data, JsonData parameters) {
            if (success) {
                // The work is looked up by symbol again because it may have been deleted while the
                // upload was in flight.
                int index = FindIndexInUserDate(_myUserData.WorkDatas, symbol);
                if (index != -1) {
                    _myUserData.WorkDatas[index].TextureIndex = int.Parse(data.TryGetString("index"));
                    _myUserData.WorkDatas[index].TextureState = WorkData.HttpTextureState.Done;
                    LikeSaveData.Save(null);
                    LogManager.Log("返回Index：" + _myUserData.WorkDatas[index].TextureIndex);
                } else {
                    LogManager.Log("本地记录已经删除");
                    // If the local record is already gone, the server copy just created is deleted
                    // using the returned index.
                    RequestUpLoadDeleteMessage(int.Parse(data.TryGetString("index")));
                }
            } else {
                // A missing msg_id defaults to 1. Code 3002 removes the local work without a
                // server delete; other failures leave it in Upload to be retried.
                if (int.Parse(data.TryGetString("msg_id", "1")) == 3002) {
                    DeleteWorkData(symbol, false);
                    LogManager.Log("截屏数量已满");
                }
            }
            // Runs on success and failure alike, so CheckUpload's _isChecking flag is always
            // released.
            if (finishFunc != null) { finishFunc(); }
        };

        HttpConnection.Instance.UploadImageWithThumbnail(HttpConnection.Instance.Url_Explore_UploadScreenshot, response, binaryData, thumbnailData);
    }

    public void DeleteWorkData(string symbol, bool request = true) {
        int index = FindIndexInUserDate(_myUserData.WorkDatas, symbol);
        if (index != -1) {
            FileCacheUtils.Delete(_myUserData.WorkDatas[index].LargeTextureUrl);
            FileCacheUtils.Delete(_myUserData.WorkDatas[index].SmallTextureUrl);

            // Only Done works have a server TextureIndex from an upload response. They move to
            // WaitDelete and a delete is sent; any other state is simply removed. Cached files are
            // deleted in every case.
            if (request && _myUserData.WorkDatas[index].TextureState == WorkData.HttpTextureState.Done) {
                _myUserData.WorkDatas[index].TextureState = WorkData.HttpTextureState.WaitDelete;
                _myUserData.WaitDelete.Add(_myUserData.WorkDatas[index]);
                RequestUpLoadDeleteMessage(_myUserData.WorkDatas[index].TextureIndex);
                _myUserData.WorkDatas.RemoveAt(index);
                LikeSaveData.Save(_myUserData);
            } else {
                _myUserData.WorkDatas.RemoveAt(index);
                LikeSaveData.Save(_myUserData);
            }
        } else {
            LogManager.Log("没找到想要删除的图片");
        }
    }

    private void RequestUpLoadDeleteMessage(int textureIndex) {
        // A successful delete removes the matching WaitDelete entry. On failure, 3003 and 3004 are
        // only logged and the entry stays, so CheckUpload sends the delete again.
        HttpResponse response = delegate (bool done, bool success, JsonData data, JsonData parameters) {
            if (success) {
                int index = FindIndexInUserDate(_myUserData.WaitDelete, textureIndex);
                if (index != -1) {
                    LogManager.Log("在服务器成功删除图片");
                    _myUserData.WaitDelete.RemoveAt(index);
                    LikeSaveData.Save(_myUserData);
                } else {
                    LogManager.Log("无记录可以删除");
                }
            } else {
                if (int.Parse(data.TryGetString("msg_id", "1")) == 3003) {
                    LogManager.Log("截屏不存在");
                } else if (int.Parse(data.TryGetString("msg_id", "1")) == 3004) {
                    LogManager.Log("截屏已被删除");
                }
            }
        };

        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_DeleteScreenshot, response, textureIndex.ToString());
    }

    /// <summary>
    /// Matches by Symbol when arg is a string, or by TextureIndex when it is a boxed int; any other
    /// type or null returns -1. Returns the first match.
    /// </summary>
    public int FindIndexInUserDate(List<WorkData> wdlist, object arg) {
        int index = -1;

        if (arg != null && arg.GetType() == typeof(string)) {
            for (int i = 0; i < wdlist.Count; i++) {
                if (wdlist[i].Symbol == (string)arg) {
                    index = i;
                    break;
                }
            }
        } else if (arg != null && arg.GetType() == typeof(int)) {
            for (int i = 0; i < wdlist.Count; i++) {
                if (wdlist[i].TextureIndex == (int)arg) {
                    index = i;
                    break;
                }
            }
        }
        return index;
    }

    private void CheckUpload() {
        // Skips the tick while offline or while an upload is still pending, so at most one upload
        // request is in flight.
        if (!MiscUtils.IsOnline() || _isChecking) {
            return;
        }

        // Uploads only the first work still in Upload per tick, reading both JPEGs back from local
        // storage.
        for (int i = 0; i < _myUserData.WorkDatas.Count; i++) {
            if (_myUserData.WorkDatas[i].TextureState == WorkData.HttpTextureState.Upload) {
                var symbol = _myUserData.WorkDatas[i].Symbol;
                var largeTextureUrl = _myUserData.WorkDatas[i].LargeTextureUrl;
                var smallTextureUrl = _myUserData.WorkDatas[i].SmallTextureUrl;

                _isChecking = true;
                RequestUpLoadTexture(symbol, ExploreLikeUtils.LoadTextureFromLocal<Texture2D>(largeTextureUrl).EncodeToJPG(), ExploreLikeUtils.LoadTextureFromLocal<Texture2D>(smallTextureUrl).EncodeToJPG(), () => { _isChecking = false; });
                break;
            }
        }
        // Sends a delete for every WaitDelete entry on each tick until a successful response
        // removes it.
        for (int i = 0; i < _myUserData.WaitDelete.Count; i++) {
            if (_myUserData.WaitDelete[i].TextureState == WorkData.HttpTextureState.WaitDelete) {
                RequestUpLoadDeleteMessage(_myUserData.WaitDelete[i].TextureIndex);
            }
        }
    }

    #endregion
}
