/*
 * Shows a top-players list in one of two modes, by score or by likes. Static entry points fetch
 * ranking data over HTTP and cache it in static fields. They then create the node on the page, or
 * re-initialise and reopen the existing one. Two static flags stop a second request of the same
 * kind from starting while one is pending. Init parses the entries and sorts them by rank, clones
 * row panels as needed and marks the active tab. Refresh fills the rows by panel name. Closing the
 * node clears both caches, so the next open fetches fresh data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using Miroza.UI;

public class LeaderboardNode : Node, IExtraAsset
{
    public StructUtils.Tuple<string, string>[] GetExtraAssets()
    {
        return new StructUtils.Tuple<string, string>[]
        {
            new StructUtils.Tuple<string, string>("FrameworkEx/Module/Leaderboard/Logo", "Background/Title/Logo"),
        };
    }

    private enum ContextType
    {
        Score,
        Like,
    };

    /// <summary>
    /// Caches shared by every instance. While the board stays open, each mode is fetched at most
    /// once, and switching tabs reuses the cached data.
    /// </summary>
    private static JsonData _scoreData = null;
    private static bool _isRequesting = false;
    private static bool _isRequestingLike = false;
    private static JsonData _likeData = null;

    private int _myRank;
    private int _myScore;

    private List<UserScore> _highRankData = new List<UserScore>();
    private List<Transform> _rankTrans = new List<Transform>();

    private bool _hadLogo;

    private const int TOP_PLAYER_COUNT = 10;

    private const int PLAYER_COUNT = 11;

    /// <summary>
    /// One parsed leaderboard row.
    /// </summary>
    struct UserScore
    {
        public string _uuid;
        public int _score;
        public string _nickname;
        public int _rank;
    }

    public Sprite _itemBg;
    public Sprite _itemBgSelf;
    public RectTransform _selected;

    /// <summary>
    /// Score mode. The player's local score is sent with the request, and the callback reads it
    /// back from the returned parameters as a string.
    /// </summary>
    public static void RequestAndOpenLeaderboard(Page page)
    {
        if (_isRequesting)
        {
            return;
        }
        _isRequesting = true;

        var finishCallback = new HttpResponse(
            (bool done, bool success, JsonData data, JsonData parameters) =>
            {
                // The flag is cleared before the result is checked, so a failed request does not
                // block later attempts.
                _isRequesting = false;
                if (success)
                {
                    // Only the first successful response is cached. Later calls in the same
                    // session pass the cached data straight into this callback.
                    if (_scoreData == null)
                    {
                        _scoreData = data;
                    }
                    if (page.GetNode<LeaderboardNode>() == null)
                    {
                        // The node args are the player's rank, the player's score and the
                        // high_scores array. With no fourth argument, Init falls back to score
                        // mode.
                        page.AddNode<LeaderboardNode>(true, 
                            (int)data["rank"], int.Parse((string)parameters["score"]), data["high_scores"]);
                    }
                    else
                    {
                        page.GetNode<LeaderboardNode>().Init((int)data["rank"], int.Parse((string)parameters["score"]), data["high_scores"]);
                        page.GetNode<LeaderboardNode>().Open();
                    }
                }
                else
                {
                    // On failure, the player can confirm with Ok to retry through
                    // HttpConnection.Retry(-1).
                    PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(2015), result => {
                        if (result == PromptManager.Result.Ok) {
                            HttpConnection.Instance.Retry(-1);
                        }
                    });
                }
            });

        if (_scoreData == null)
        {
            HttpConnection.Instance.Request(HttpConnection.Instance.Url_GetHighestScores, finishCallback, ModuleLocalData.Instance.PlaynovateScore.ToString()); 
        }
        else
        {
            // The cached path builds the same "score" parameter the server path would give, so the
            // callback can parse it in both cases.
            JsonData parameters = new JsonData();
            parameters["score"] = ModuleLocalData.Instance.PlaynovateScore.ToString();
            finishCallback(true, true, _scoreData, parameters);
        }
    }

    /// <summary>
    /// Like mode. Unlike score mode, this callback checks done first. A call that is not done
    /// prompts for a retry, and a done call that failed only logs.
    /// </summary>
    public static void RequestAndOpenLeaderboardofLike(Page page)
    {
        if (_isRequestingLike)
        {
            return;
        }
        _isRequestingLike = true;

        var finishCallback = new HttpResponse(
            (bool done, bool success, JsonData data, JsonData parameters) =>
            {
                _isRequestingLike = false;
                if (done)
                {
                    if (success)
                    {
                        if (_likeData == null)
                        {
                            _likeData = data;
                        } 
                        if (page.GetNode<LeaderboardNode>() == null)
                        {
                            // Rank and like count arrive as strings, and missing keys default to
                            // "0". ContextType.Like switches the labels and icons to likes.
                            page.AddNode<LeaderboardNode>(true,
                               int.Parse(data.TryGetString("rank", "0")),
                               int.Parse(data.TryGetString("like", "0")),
                                data["highest_players"],
                                ContextType.Like);
                        }       
                        else
                        {
                            page.GetNode<LeaderboardNode>().Init(int.Parse(data.TryGetString("rank", "0")),
                                int.Parse(data.TryGetString("like", "0")),
                                data["highest_players"],
                                ContextType.Like);
                            page.GetNode<LeaderboardNode>().Open();
                        }
                    }
                    else
                    {
                        LogManager.Log("GetHighestLike服务器错误");
                    }
                }
                else
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(2015), result => {
                        if (result == PromptManager.Result.Ok) {
                            HttpConnection.Instance.Retry(-1);
                        }
                    });
                }
            });
        if (_likeData == null)
        {
            HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetHighestLike, finishCallback);
        }
        else
        {
            // Null parameters are passed because this callback never reads them.
            finishCallback(true, true, _likeData, null);
        }
    }

    /// <summary>
    /// Replaces the row list. Missing fields default to an empty string or 0. Entries are then
    /// sorted by ascending rank, so row order does not depend on the server's order.
    /// </summary>
    private void InitData(int myRank, int myScore, JsonData data)
    {
        _myRank = myRank;
        _myScore = myScore;

        _highRankData.Clear();

        for (int i = 0; i < data.Count; i++)
        {
            string uuid = data[i].TryGetString("uid", string.Empty);
            int score = int.Parse(data[i].TryGetString("scr", "0"));
            string nickname = data[i].TryGetString("nic", string.Empty);
            int rank = int.Parse(data[i].TryGetString("rnk", "0"));

            _highRankData.Add(new UserScore() { _uuid = uuid, _score = score, _nickname = nickname, _rank = rank });
        }

        _highRankData.Sort((UserScore x, UserScore y) =>
        {
            return x._rank.CompareTo(y._rank);
        });
    }
    
    /// <summary>
    /// Init runs again on every refresh or tab switch. The _hadLogo guard makes the extra art and
    /// the button handlers attach only once per instance. The args must be rank, score and entry
    /// array, with an optional context.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);

        if (!_hadLogo)
        {     
            ExtraAssetsUtils.AddExtraAssets(GetExtraAssets(), transform);

            UIUtils.RegisterButton("Background/BtnScore", () =>
            {
                RequestAndOpenLeaderboard(ParentPage);
            }, transform);

            UIUtils.RegisterButton("Background/BtnRank", () =>
            {
                RequestAndOpenLeaderboardofLike(ParentPage);
            }, transform);

            UIUtils.RegisterButton("Background/Close/Button", () =>
            {
                Close(true);
            }, transform);
            _hadLogo = true;
        }

        InitData((int)args[0], (int)args[1], (JsonData)args[2]);
        ContextType context = ContextType.Score;
        if (args.Length > 3)
        {
            context = (ContextType)args[3];
        }
        InitLabels(context);
        SetSelectedPosition(context);
    }

    /// <summary>
    /// Moves the highlight under the active tab button. It becomes the first sibling so it draws
    /// behind the button's other children, and it is centred at the button's origin.
    /// </summary>
    private void SetSelectedPosition(ContextType context)
    {
        switch (context)
        {
            case ContextType.Score:
                _selected.SetParent(transform.Find("Background/BtnScore"));
                break;
            case ContextType.Like:
                _selected.SetParent(transform.Find("Background/BtnRank"));
                break;
        }
        _selected.SetAsFirstSibling();
        _selected.transform.localPosition = Vector3.zero;
    }

    private void InitLabels(ContextType ct)
    {
        ScrollRect topRanks = transform.Find("Background/TopRanks").GetComponent<ScrollRect>();
        // Clones rows from the hidden PanelTemp until there is one per entry. Surplus rows are
        // never removed, and Refresh hides them instead.
        while (_rankTrans.Count < _highRankData.Count)
        {
            // create rank panel from copy
            var copy = GameObject.Instantiate(topRanks.content.Find("PanelTemp"), topRanks.content);
            copy.localScale = Vector3.one;
            int curAmount = _rankTrans.Count;
            // The first three rows show their own markers, Rank0 to Rank2. Later rows show the
            // plain Rank child. For example, the fifth clone has curAmount 4, shows Rank and is
            // named Panel05.
            if (curAmount < 3)
            {
                copy.Find("Rank" + curAmount).gameObject.SetActive(true);
            }
            else
            {
                copy.Find("Rank").gameObject.SetActive(true);
            }
            // Two-digit names such as Panel01 are the key Refresh uses to find rows.
            copy.name = string.Format("Panel{0}", (curAmount + 1).ToString("D2"));
            copy.SetAsLastSibling();
            _rankTrans.Add(copy);
        }
        UIUtils.SetText("Background/Title/Trophy/TitleLabel", LocalizationConfig.Instance.GetStringById(2016), transform);
        UIUtils.SetText("Background/Title/MyRank/Label", LocalizationConfig.Instance.GetStringById(2018), transform);

        string context = string.Empty;
        switch (ct)
        {
            case ContextType.Score:
                context = LocalizationConfig.Instance.GetStringById(2017);
                break;
            case ContextType.Like:
                context = LocalizationConfig.Instance.GetStringById(5006);
                break;
        }
        UIUtils.SetText("Background/Title/MyScore/Label", context, transform);

        // Each row shows either the star icon or the like icon to match the mode.
        for (int i = 0; i < _highRankData.Count; i++)
        {
            if (ct == ContextType.Like)
            {
                _rankTrans[i].Find("Star").gameObject.SetActive(false);
                _rankTrans[i].Find("Like").gameObject.SetActive(true);
            }
            else if(ct == ContextType.Score)
            {
                _rankTrans[i].Find("Star").gameObject.SetActive(true);
                _rankTrans[i].Find("Like").gameObject.SetActive(false);
            }
        }
    }

    public override void Open()
    {
        base.Open();
        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();

        UIUtils.SetText("Background/Title/MyRank/Underline/Number", _myRank.ToString(), transform);
        UIUtils.SetText("Background/Title/MyScore/Underline/Number", _myScore.ToString(), transform);

        var content = transform.Find("Background/TopRanks/Viewport/Content");
        // The loop runs to at least PLAYER_COUNT, or to the child count if that is larger, so
        // every cloned PanelNN is reached. Rows without a matching entry are hidden.
        for (int i = 0; i < Mathf.Max(PLAYER_COUNT, content.childCount); i++)
        {
            var item = content.Find(string.Format("Panel{0}", (i + 1).ToString("D2")));
            if (item)
            {
                if (i < _highRankData.Count)
                {
                    item.gameObject.SetActive(true);
                    RefreshPanel(item, _highRankData[i]);
                    // The row whose uid matches the local player gets the highlighted background.
                    if (_highRankData[i]._uuid == PlayerInfo.Instance.Uuid)
                    {
                        item.GetComponent<Image>().sprite = _itemBgSelf;
                    }
                    else
                    {
                        item.GetComponent<Image>().sprite = _itemBg;
                    }
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The rank text is written only when a child named Rank exists. Name and score are always
    /// written.
    /// </summary>
    private void RefreshPanel(Transform trans, UserScore userScore)
    {
        if (trans.Find("Rank") != null)
        {
            trans.Find("Rank").GetComponent<Text>().text = userScore._rank.ToString();
        }    
        trans.Find("Name").GetComponent<Text>().text = userScore._nickname;
        trans.Find("ScoreLabel/Score").GetComponent<Text>().text = userScore._score.ToString();
    }

    public override void Close(bool destroy = false)
    {
        base.Close(destroy);
        _scoreData = null;
        _likeData = null;
    }
}
