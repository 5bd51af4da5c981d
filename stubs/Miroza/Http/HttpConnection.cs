// Working replacement of the maker's framework HttpConnection: POSTs JSON to the game's server, calls back next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using LitJson;

namespace Miroza.UI
{
    public class HttpConnection
    {
        public const string DefaultBaseUrl = "http://127.0.0.1:5080/";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(2);

        private static HttpConnection _instance;

        public static HttpConnection Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HttpConnection();
                }
                return _instance;
            }
        }

        // the server's paths, relative to the base URL
        public string Url_CheckVersion { get { return "version/check"; } }
        public string Url_GetServerTime { get { return "server/time"; } }
        public string Url_UpdateNickname { get { return "player/nickname/update"; } }
        public string Url_UpdateScore { get { return "score/update"; } }
        public string Url_GetHighestScores { get { return "score/highest"; } }
        public string Url_Explore_UpdateScore { get { return "explore/score/update"; } }
        public string Url_Explore_UpdateData { get { return "explore/data/update"; } }
        public string Url_Explore_GetPlayerData { get { return "explore/data/get"; } }
        public string Url_Explore_UploadScreenshot { get { return "explore/screenshot/upload"; } }
        public string Url_Explore_DeleteScreenshot { get { return "explore/screenshot/delete"; } }
        public string Url_Explore_LikeScreenshot { get { return "explore/screenshot/like"; } }
        public string Url_Explore_GetAllLikeScreenshotInfo { get { return "explore/screenshot/likes"; } }
        public string Url_Explore_LikeData { get { return "explore/data/like"; } }
        public string Url_Explore_GetLikeDataInfo { get { return "explore/data/likes"; } }
        public string Url_Explore_GetLikeCount { get { return "explore/like/count"; } }
        public string Url_Explore_GetLikeRank { get { return "explore/like/rank"; } }
        public string Url_Explore_GetHighestLike { get { return "explore/like/highest"; } }
        public string Url_Explore_GetSomeOtherData { get { return "explore/others"; } }
        public string Url_Explore_GetSearchData { get { return "explore/search"; } }

        // names of each path's parameters that a callback reads by name (parameters["score"])
        private static readonly Dictionary<string, string[]> ParameterNames = new Dictionary<string, string[]>
        {
            { "score/highest", new[] { "score" } },
        };

        private static readonly HttpClient Client = new HttpClient(
            new SocketsHttpHandler { UseProxy = false, ConnectTimeout = Timeout }) { Timeout = Timeout };

        private class SentRequest
        {
            public string Url;
            public HttpResponse Response;
            public object[] Parameters;
        }

        private SentRequest _last;
        private readonly Dictionary<int, SentRequest> _lastOnChannel = new Dictionary<int, SentRequest>();
        private string _baseUrl;

        // setting GAME_SERVER_URL unless set here
        public string BaseUrl
        {
            get
            {
                string url = _baseUrl;
                if (string.IsNullOrEmpty(url))
                {
                    url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                }
                if (string.IsNullOrEmpty(url))
                {
                    url = DefaultBaseUrl;
                }
                return url.EndsWith("/") ? url : url + "/";
            }
            set { _baseUrl = value; }
        }

        public void Request(string url, HttpResponse response, params object[] parameters)
        {
            Request(-1, url, response, parameters);
        }

        public void Request(int channel, string url, HttpResponse response, params object[] parameters)
        {
            SentRequest request = new SentRequest
            {
                Url = url,
                Response = response,
                Parameters = parameters ?? new object[0],
            };
            _last = request;
            _lastOnChannel[channel] = request;
            Send(request);
        }

        public void UploadImageWithThumbnail(string url, HttpResponse response, byte[] image, byte[] thumbnail)
        {
            Request(url, response, Convert.ToBase64String(image ?? new byte[0]), Convert.ToBase64String(thumbnail ?? new byte[0]));
        }

        // sends again the last request on that channel, or the very last one for a negative channel
        public void Retry(int channel)
        {
            SentRequest request = _last;
            if (channel >= 0)
            {
                _lastOnChannel.TryGetValue(channel, out request);
            }
            if (request != null)
            {
                Send(request);
            }
        }

        private void Send(SentRequest request)
        {
            string path = request.Url ?? string.Empty;
            string address = path.StartsWith("http://") || path.StartsWith("https://") ? path : BaseUrl + path.TrimStart('/');
            bool done = false;
            bool success = false;
            JsonData data = null;
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, address))
                {
                    message.Content = new StringContent(Body(request.Parameters), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage answer = Client.Send(message))
                    {
                        done = true;
                        string text;
                        using (StreamReader reader = new StreamReader(answer.Content.ReadAsStream(), Encoding.UTF8))
                        {
                            text = reader.ReadToEnd();
                        }
                        if (answer.StatusCode == HttpStatusCode.OK)
                        {
                            data = ReadAnswer(text, out success);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // no answer in time, no server, or an answer that is not JSON
                success = false;
                data = null;
            }
            if (data == null)
            {
                data = JsonMapper.ToObject("{}");
            }

            HttpResponse response = request.Response;
            if (response != null)
            {
                JsonData parameters = NamedParameters(path, request.Parameters);
                bool answered = done;
                bool succeeded = success;
                JsonData answerData = data;
                UnityEngine.Engine.RunNextFrame(() => response(answered, succeeded, answerData, parameters));
            }
        }

        // {"code": 0, "data": {...}}: success when code is 0; data is the answer's "data" (its msg_id on a refusal)
        private static JsonData ReadAnswer(string text, out bool success)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                JsonElement root = document.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    throw new JsonException("the answer is not a JSON object");
                }
                JsonElement code;
                success = !root.TryGetProperty("code", out code) || (code.ValueKind == JsonValueKind.Number && code.GetInt32() == 0);
                JsonElement data;
                if (root.TryGetProperty("data", out data)
                    && (data.ValueKind == JsonValueKind.Object || data.ValueKind == JsonValueKind.Array))
                {
                    return JsonMapper.ToObject(data.GetRawText());
                }
                return null;
            }
        }

        // {"uuid": ..., "nickname": ..., "params": [...]}
        private static string Body(object[] parameters)
        {
            PlayerInfo player = PlayerInfo.Instance;
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    writer.WriteStartObject();
                    writer.WriteString("uuid", player != null ? player.Uuid ?? string.Empty : string.Empty);
                    writer.WriteString("nickname", player != null ? player.Nickname ?? string.Empty : string.Empty);
                    writer.WriteStartArray("params");
                    foreach (object parameter in parameters)
                    {
                        WriteValue(writer, parameter);
                    }
                    writer.WriteEndArray();
                    writer.WriteEndObject();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // the sent parameters as an object: by the path's names, by position ("0", "1" ...) past them
        private static JsonData NamedParameters(string path, object[] parameters)
        {
            string[] names;
            if (!ParameterNames.TryGetValue(path, out names))
            {
                names = new string[0];
            }
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    writer.WriteStartObject();
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        writer.WritePropertyName(i < names.Length ? names[i] : i.ToString());
                        WriteValue(writer, parameters[i]);
                    }
                    writer.WriteEndObject();
                }
                return JsonMapper.ToObject(Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string)
            {
                writer.WriteStringValue((string)value);
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is int || value is long || value is short || value is byte || value is uint)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (value is float || value is double || value is decimal)
            {
                writer.WriteNumberValue(Convert.ToDouble(value));
            }
            else
            {
                writer.WriteStringValue(value.ToString());
            }
        }
    }
}
