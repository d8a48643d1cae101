// Stand-in for the game's leaderboard server (outside code; the game's own server is not rebuilt): starts
// LeaderboardServer on 127.0.0.1 and serves until stopped (Ctrl-C or a kill). Usage: [--port N] (default 8080).
using System;
using System.Threading;

internal static class Program
{
    public static int Main(string[] args)
    {
        int port = 8080;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port")
            {
                port = int.Parse(args[++i]);
            }
        }
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
        using (LeaderboardServer server = LeaderboardServer.Start(port))
        {
            server.Log = Console.Out;
            Console.WriteLine("Leaderboard stand-in on " + server.Url + " (LEADERBOARD_URL for the game); Ctrl-C stops it.");
            stop.Wait();
        }
        return 0;
    }
}
