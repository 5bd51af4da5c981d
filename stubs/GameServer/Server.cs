// Plain stand-in of the game's HTTP server, on loopback: answers the client's Url_* paths from what players sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080/";

        // where uploaded screenshots are served from (GET), in the folder layout the client builds
        public const string UploadFolder = "files";
        public const string ScreenshotFolder = "screenshot";
        public const string ThumbnailSuffix = "_thumb";

        public const int MaxScreenshots = 9;
        public const int TopCount = 10;
        public const int OthersCount = 30;
        public const int SearchPageSize = 9;

        // msg_id values the client tells apart
        public const int MsgNoPlayer = 2001;
        public const int MsgBadParam = 2005;
        public const int MsgFull = 3002;
        public const int MsgNotFound = 3003;
        public const int MsgDeleted = 3004;
        public const int MsgAlreadyLiked = 3005;

        // the paths that act for the sending player (its uuid is needed)
        private static readonly HashSet<string> PlayerPaths = new HashSet<string>
        {
            "player/nickname/update", "score/update", "score/highest",
            "explore/score/update", "explore/data/update", "explore/data/get",
            "explore/screenshot/upload", "explore/screenshot/delete", "explore/screenshot/like",
            "explore/screenshot/likes", "explore/data/like", "explore/data/likes",
            "explore/like/count", "explore/like/rank", "explore/like/highest",
            "explore/others", "explore/search",
        };

        private HttpListener _listener;
        private Thread _thread;
        private ServerState _state = new ServerState();
        private readonly object _lock = new object();
        private readonly string _dataPath;

        public string Url { get; private set; }

        public Server() : this(Environment.GetEnvironmentVariable("GAME_SERVER_DATA"))
        {
        }

        public Server(string dataPath)
        {
            _dataPath = dataPath;
        }

        public bool IsRunning
        {
            get { return _listener != null && _listener.IsListening; }
        }

        public void Start(string url)
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("GameServer is already running on " + Url);
            }
            if (string.IsNullOrEmpty(url))
            {
                url = DefaultUrl;
            }
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            Uri uri = new Uri(url);
            IPAddress address;
            bool loopback = uri.Host == "localhost" || (IPAddress.TryParse(uri.Host, out address) && IPAddress.IsLoopback(address));
            if (!loopback)
            {
                throw new ArgumentException("GameServer listens on loopback only, not " + url);
            }

            lock (_lock)
            {
                _state = ServerState.Load(_dataPath);
            }
            Url = url;
            _listener = new HttpListener();
            _listener.Prefixes.Add(url);
            _listener.Start();
            HttpListener listener = _listener;
            _thread = new Thread(() => Listen(listener));
            _thread.IsBackground = true;
            _thread.Name = "GameServer";
            _thread.Start();
        }

        public void Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            if (listener != null)
            {
                try
                {
                    listener.Stop();
                    listener.Close();
                }
                catch (ObjectDisposedException)
                {
                }
            }
            if (_thread != null)
            {
                _thread.Join(2000);
                _thread = null;
            }
        }

        private void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (context.Request.HttpMethod == "GET" && path.StartsWith(UploadFolder + "/"))
                {
                    ServeImage(context, path);
                    return;
                }
                if (context.Request.HttpMethod != "POST")
                {
                    Reply(context, 405, Error(405));
                    return;
                }

                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                JsonObject request;
                try
                {
                    request = JsonNode.Parse(body) as JsonObject;
                }
                catch (JsonException)
                {
                    request = null;
                }
                if (request == null)
                {
                    Reply(context, 400, Error(400));
                    return;
                }

                JsonObject answer;
                lock (_lock)
                {
                    answer = Handle(path, request);
                    if (answer == null)
                    {
                        Reply(context, 404, Error(404));
                        return;
                    }
                    _state.Save(_dataPath);
                }
                Reply(context, 200, answer);
            }
            catch (ObjectDisposedException)
            {
                // stopped, or the client went away, while answering
            }
            catch (HttpListenerException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + context.Request.Url.AbsolutePath + ": " + e.Message);
                try
                {
                    Reply(context, 500, Error(500));
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Reply(HttpListenerContext context, int status, JsonObject answer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.Close(bytes, true);
        }

        private static JsonObject Ok(JsonObject data)
        {
            return new JsonObject { ["code"] = 0, ["data"] = data ?? new JsonObject() };
        }

        private static JsonObject Error(int msgId)
        {
            return new JsonObject { ["code"] = msgId, ["msg_id"] = msgId, ["data"] = new JsonObject { ["msg_id"] = msgId } };
        }

        // one answer per path; null for a path the server does not know
        private JsonObject Handle(string path, JsonObject request)
        {
            string uuid = Text(request["uuid"]);
            string nickname = Text(request["nickname"]);
            List<string> args = new List<string>();
            JsonArray array = request["params"] as JsonArray;
            if (array != null)
            {
                foreach (JsonNode item in array)
                {
                    args.Add(Text(item));
                }
            }

            switch (path)
            {
                case "version/check":
                    return VersionCheck();
                case "server/time":
                    return Ok(new JsonObject { ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            }

            if (!PlayerPaths.Contains(path))
            {
                return null;
            }
            if (string.IsNullOrEmpty(uuid))
            {
                return Error(MsgNoPlayer);
            }
            PlayerRecord me = _state.GetOrAdd(uuid);
            if (!string.IsNullOrEmpty(nickname))
            {
                me.Nickname = nickname;
            }

            switch (path)
            {
                case "player/nickname/update":
                    if (Arg(args, 0) != null)
                    {
                        me.Nickname = Arg(args, 0);
                    }
                    return Ok(new JsonObject { ["nickname"] = me.Nickname });
                case "score/update":
                    SetScore(me, Arg(args, 0));
                    return Ok(new JsonObject { ["score"] = me.Score });
                case "score/highest":
                    SetScore(me, Arg(args, 0));
                    return HighestScores(me);
                case "explore/score/update":
                    me.ExploreScore = Math.Max(me.ExploreScore, Number(Arg(args, 0)));
                    return Ok(new JsonObject { ["score"] = me.ExploreScore });
                case "explore/data/update":
                    me.Data = Arg(args, 0) ?? string.Empty;
                    return Ok(new JsonObject());
                case "explore/data/get":
                    return PlayerData(Arg(args, 0));
                case "explore/screenshot/upload":
                    return UploadScreenshot(me, Arg(args, 0), Arg(args, 1));
                case "explore/screenshot/delete":
                    return DeleteScreenshot(me, Arg(args, 0));
                case "explore/screenshot/like":
                    return LikeScreenshot(me, Arg(args, 0), Arg(args, 1));
                case "explore/screenshot/likes":
                    return ScreenshotLikes(me);
                case "explore/data/like":
                    return LikeData(me, Arg(args, 0));
                case "explore/data/likes":
                    return Ok(new JsonObject { ["count"] = me.DataLikers.Count });
                case "explore/like/count":
                    return Ok(new JsonObject { ["like_count"] = me.TotalLikes() });
                case "explore/like/rank":
                    return Ok(new JsonObject { ["rank"] = LikeRank(me) });
                case "explore/like/highest":
                    return HighestLikes(me);
                case "explore/others":
                    return Others(me, _state.Players.Values.Where(p => p != me && p.LiveScreenshots().Count > 0)
                        .OrderBy(p => LikeRank(p)).Take(OthersCount).ToList());
                case "explore/search":
                    return Search(me, Arg(args, 0), Number(Arg(args, 1)));
            }
            return null;
        }

        private static JsonObject VersionCheck()
        {
            string latest = Environment.GetEnvironmentVariable("GAME_LATEST_VERSION");
            JsonObject data = new JsonObject { ["latest"] = string.IsNullOrEmpty(latest) ? "1.0.0" : latest };
            string latestUrl = Environment.GetEnvironmentVariable("GAME_LATEST_URL");
            if (!string.IsNullOrEmpty(latestUrl))
            {
                data["latest_url"] = latestUrl;
            }
            return Ok(data);
        }

        private static void SetScore(PlayerRecord player, string score)
        {
            int value;
            if (int.TryParse(score, out value))
            {
                player.Score = player.HasScore ? Math.Max(player.Score, value) : value;
                player.HasScore = true;
            }
        }

        private JsonObject HighestScores(PlayerRecord me)
        {
            List<PlayerRecord> ranked = _state.Players.Values.Where(p => p.HasScore)
                .OrderByDescending(p => p.Score).ThenBy(p => p.Uuid, StringComparer.Ordinal).ToList();
            JsonArray list = new JsonArray();
            for (int i = 0; i < ranked.Count && i < TopCount; i++)
            {
                list.Add(RankItem(ranked[i], ranked[i].Score, i + 1));
            }
            int rank = ranked.IndexOf(me) + 1;
            return Ok(new JsonObject { ["rank"] = rank, ["score"] = me.Score, ["high_scores"] = list });
        }

        private List<PlayerRecord> LikeRanking()
        {
            return _state.Players.Values.OrderByDescending(p => p.TotalLikes())
                .ThenBy(p => p.Uuid, StringComparer.Ordinal).ToList();
        }

        private int LikeRank(PlayerRecord player)
        {
            return LikeRanking().IndexOf(player) + 1;
        }

        private JsonObject HighestLikes(PlayerRecord me)
        {
            List<PlayerRecord> ranked = LikeRanking();
            JsonArray list = new JsonArray();
            for (int i = 0; i < ranked.Count && list.Count < TopCount; i++)
            {
                if (ranked[i].TotalLikes() > 0)
                {
                    list.Add(RankItem(ranked[i], ranked[i].TotalLikes(), i + 1));
                }
            }
            return Ok(new JsonObject { ["rank"] = ranked.IndexOf(me) + 1, ["like"] = me.TotalLikes(), ["highest_players"] = list });
        }

        private static JsonObject RankItem(PlayerRecord player, int score, int rank)
        {
            return new JsonObject { ["uid"] = player.Uuid, ["nic"] = player.Nickname, ["scr"] = score, ["rnk"] = rank };
        }

        private JsonObject PlayerData(string uuid)
        {
            PlayerRecord player = _state.Find(uuid);
            if (player == null)
            {
                return Error(MsgNotFound);
            }
            return Ok(new JsonObject { ["data"] = player.Data });
        }

        private static JsonObject UploadScreenshot(PlayerRecord me, string image, string thumbnail)
        {
            if (string.IsNullOrEmpty(image))
            {
                return Error(MsgBadParam);
            }
            if (me.LiveScreenshots().Count >= MaxScreenshots)
            {
                return Error(MsgFull);
            }
            ScreenshotRecord shot = new ScreenshotRecord
            {
                Index = me.NextScreenshotIndex++,
                Image = image,
                Thumbnail = string.IsNullOrEmpty(thumbnail) ? image : thumbnail,
            };
            shot.Name = "shot" + shot.Index;
            me.Screenshots.Add(shot);
            return Ok(new JsonObject { ["index"] = shot.Index });
        }

        private static JsonObject DeleteScreenshot(PlayerRecord me, string index)
        {
            ScreenshotRecord shot = me.Screenshots.FirstOrDefault(s => s.Index.ToString() == index);
            if (shot == null)
            {
                return Error(MsgNotFound);
            }
            if (shot.Deleted)
            {
                return Error(MsgDeleted);
            }
            shot.Deleted = true;
            shot.Image = null;
            shot.Thumbnail = null;
            return Ok(new JsonObject { ["index"] = shot.Index });
        }

        private JsonObject LikeScreenshot(PlayerRecord me, string uuid, string index)
        {
            PlayerRecord owner = _state.Find(uuid);
            ScreenshotRecord shot = owner == null ? null : owner.Screenshots.FirstOrDefault(s => s.Index.ToString() == index);
            if (shot == null)
            {
                return Error(MsgNotFound);
            }
            if (shot.Deleted)
            {
                return Error(MsgDeleted);
            }
            if (shot.Likers.Contains(me.Uuid))
            {
                return Error(MsgAlreadyLiked);
            }
            shot.Likers.Add(me.Uuid);
            return Ok(new JsonObject { ["count"] = shot.Likers.Count });
        }

        private JsonObject LikeData(PlayerRecord me, string uuid)
        {
            PlayerRecord owner = _state.Find(uuid);
            if (owner == null)
            {
                return Error(MsgNotFound);
            }
            if (owner.DataLikers.Contains(me.Uuid))
            {
                return Error(MsgAlreadyLiked);
            }
            owner.DataLikers.Add(me.Uuid);
            return Ok(new JsonObject { ["count"] = owner.DataLikers.Count });
        }

        private JsonObject ScreenshotLikes(PlayerRecord me)
        {
            JsonArray infos = new JsonArray();
            foreach (ScreenshotRecord shot in me.LiveScreenshots())
            {
                JsonArray nicks = new JsonArray();
                foreach (string liker in shot.Likers)
                {
                    PlayerRecord player = _state.Find(liker);
                    nicks.Add(player == null ? string.Empty : player.Nickname);
                }
                infos.Add(new JsonObject { ["idx"] = shot.Index, ["cnt"] = shot.Likers.Count, ["nick"] = nicks });
            }
            return Ok(new JsonObject { ["infos"] = infos });
        }

        private JsonObject Search(PlayerRecord me, string nickname, int page)
        {
            if (string.IsNullOrEmpty(nickname))
            {
                return Error(MsgBadParam);
            }
            string lower = nickname.ToLowerInvariant();
            List<PlayerRecord> found = _state.Players.Values
                .Where(p => p != me && p.LiveScreenshots().Count > 0 && (p.Nickname ?? string.Empty).ToLowerInvariant().Contains(lower))
                .OrderBy(p => LikeRank(p)).ToList();
            if (found.Count == 0)
            {
                return Error(MsgNotFound);
            }
            // asking again for the same name gives the next page, round and round
            int pages = (found.Count + SearchPageSize - 1) / SearchPageSize;
            int start = (Math.Max(page, 0) % pages) * SearchPageSize;
            return Others(me, found.Skip(start).Take(SearchPageSize).ToList());
        }

        // the player list of explore/others and explore/search
        private JsonObject Others(PlayerRecord me, List<PlayerRecord> players)
        {
            JsonArray list = new JsonArray();
            foreach (PlayerRecord player in players)
            {
                JsonArray shots = new JsonArray();
                foreach (ScreenshotRecord shot in player.LiveScreenshots())
                {
                    shots.Add(new JsonObject
                    {
                        ["i"] = shot.Index,
                        ["n"] = shot.Name,
                        ["l"] = shot.Likers.Contains(me.Uuid) ? 1 : 0,
                        ["c"] = shot.Likers.Count,
                    });
                }
                list.Add(new JsonObject
                {
                    ["u"] = player.Uuid,
                    ["n"] = player.Nickname,
                    ["c"] = player.TotalLikes(),
                    ["r"] = LikeRank(player),
                    ["d"] = player.DataLikers.Count,
                    ["l"] = player.DataLikers.Contains(me.Uuid) ? 1 : 0,
                    ["s"] = shots,
                });
            }
            return Ok(new JsonObject
            {
                ["thumbnail_suffix"] = ThumbnailSuffix,
                ["static_server"] = Url.TrimEnd('/'),
                ["upload_folder"] = UploadFolder,
                ["screenshot_folder"] = ScreenshotFolder,
                ["other_data"] = list,
            });
        }

        // GET files/<uuid[-2:]>/<uuid[-7:-4]>/<uuid>/screenshot/<name>[_thumb].jpg
        private void ServeImage(HttpListenerContext context, string path)
        {
            string[] parts = path.Split('/');
            byte[] bytes = null;
            if (parts.Length == 6 && parts[4] == ScreenshotFolder && parts[5].EndsWith(".jpg"))
            {
                string name = parts[5].Substring(0, parts[5].Length - ".jpg".Length);
                bool thumbnail = name.EndsWith(ThumbnailSuffix);
                if (thumbnail)
                {
                    name = name.Substring(0, name.Length - ThumbnailSuffix.Length);
                }
                lock (_lock)
                {
                    PlayerRecord player = _state.Find(parts[3]);
                    ScreenshotRecord shot = player == null ? null : player.LiveScreenshots().FirstOrDefault(s => s.Name == name);
                    if (shot != null)
                    {
                        bytes = Convert.FromBase64String(thumbnail ? shot.Thumbnail : shot.Image);
                    }
                }
            }
            if (bytes == null)
            {
                Reply(context, 404, Error(404));
                return;
            }
            context.Response.StatusCode = 200;
            context.Response.ContentType = "image/jpeg";
            context.Response.Close(bytes, true);
        }

        private static string Arg(List<string> args, int index)
        {
            return index < args.Count ? args[index] : null;
        }

        private static int Number(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }

        private static string Text(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            JsonValue value = node as JsonValue;
            string text;
            if (value != null && value.TryGetValue(out text))
            {
                return text;
            }
            return node.ToJsonString();
        }
    }
}
