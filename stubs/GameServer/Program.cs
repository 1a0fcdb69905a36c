// Stand-in for the game's own server: the program's entry point.
// Usage: dotnet GameServer.dll <http-port> [<rpc-port>]   (listens on 127.0.0.1 only)
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8765;
            GameState state = new GameState();

            HttpServer http = new HttpServer(state, httpPort);
            http.Start();
            int rpcPort = int.Parse(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_RPC_PORT") ?? "8766");
            new RpcServer(state, rpcPort).Start();
            Console.WriteLine("GameServer RPC on 127.0.0.1:" + rpcPort);
            Console.WriteLine("GameServer HTTP listening on http://127.0.0.1:" + httpPort + "/");

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
