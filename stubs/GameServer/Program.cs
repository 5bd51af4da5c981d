// Plain stand-in of the game's HTTP server, on loopback: starts GameServer.Server and waits until stopped.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
            {
                url = Server.DefaultUrl;
            }

            Server server = new Server();
            try
            {
                server.Start(url);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: cannot listen on " + url + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("GameServer listening on " + server.Url + " (Ctrl+C to stop)");

            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
