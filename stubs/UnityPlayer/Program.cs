// The player's entry point: starts the server stand-in in-process when none answers at GAME_SERVER_URL, then the game,
// and reads one command a line from standard input.
using System;
using System.Net.Sockets;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Uri url = new Uri(Player.Setting("GAME_SERVER_URL", "http://127.0.0.1:5080/"));
            GameServer.Server server = null;
            if (!Answers(url))
            {
                server = new GameServer.Server();
                server.Start(url.ToString());
                Console.Error.WriteLine("started the server stand-in at " + url);
            }
            Player player = new Player();
            player.Start();
            Console.WriteLine(player.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                string output = player.Execute(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            if (server != null)
                server.Stop();
            return 0;
        }

        static bool Answers(Uri url)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                    return client.ConnectAsync(url.Host, url.Port).Wait(300) && client.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
