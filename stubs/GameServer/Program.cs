// Stand-in of the game's server and HTTP backend (not the game's own code): the console start,
// `dotnet run --project stubs/GameServer`; it runs until stopped (Ctrl+C or end of input).
using System;
using System.Threading;

namespace GinRummy.GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerSettings settings = ServerSettings.FromEnvironment();
            using (StandInServer server = new StandInServer(settings))
            {
                server.World.Logger = line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
                server.Start();
                Console.WriteLine("Game server stand-in: HTTP on " + server.WebAddress + ", socket on 127.0.0.1:" + server.SocketPort);
                Console.WriteLine("Point the client at it with GINRUMMY_WEB_ADDRESS=" + server.WebAddress);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                stop.WaitOne();
                Console.WriteLine("Game server stand-in stopped.");
            }
            return 0;
        }
    }
}
