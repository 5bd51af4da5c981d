// Plain stand-in of the game's HTTP server, on loopback: what it keeps per player, saved as JSON when asked.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class ScreenshotRecord
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string Thumbnail { get; set; }
        public bool Deleted { get; set; }
        public List<string> Likers { get; set; } = new List<string>();
    }

    public class PlayerRecord
    {
        public string Uuid { get; set; }
        public string Nickname { get; set; } = string.Empty;
        public bool HasScore { get; set; }
        public int Score { get; set; }
        public int ExploreScore { get; set; }
        public string Data { get; set; } = string.Empty;
        public List<string> DataLikers { get; set; } = new List<string>();
        public int NextScreenshotIndex { get; set; } = 1;
        public List<ScreenshotRecord> Screenshots { get; set; } = new List<ScreenshotRecord>();

        public List<ScreenshotRecord> LiveScreenshots()
        {
            return Screenshots.Where(s => !s.Deleted).ToList();
        }

        // likes on the player's data plus likes on the player's screenshots
        public int TotalLikes()
        {
            return DataLikers.Count + LiveScreenshots().Sum(s => s.Likers.Count);
        }
    }

    public class ServerState
    {
        public Dictionary<string, PlayerRecord> Players { get; set; } = new Dictionary<string, PlayerRecord>();

        public PlayerRecord Find(string uuid)
        {
            PlayerRecord player;
            if (uuid != null && Players.TryGetValue(uuid, out player))
            {
                return player;
            }
            return null;
        }

        public PlayerRecord GetOrAdd(string uuid)
        {
            PlayerRecord player = Find(uuid);
            if (player == null)
            {
                player = new PlayerRecord { Uuid = uuid };
                Players[uuid] = player;
            }
            return player;
        }

        public static ServerState Load(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                ServerState state = JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path));
                if (state != null && state.Players != null)
                {
                    return state;
                }
            }
            return new ServerState();
        }

        public void Save(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }
    }
}
