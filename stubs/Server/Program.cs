// Server stand-in (not the game's server): command line.
// dotnet run --project stubs/Server -- [--tcp 4000] [--http 8480] [--seed N]
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options = new ServerOptions();
            options.Log = text => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                int value;
                if (!int.TryParse(args[i + 1], out value))
                {
                    Console.Error.WriteLine("usage: GameServer [--tcp PORT] [--http PORT] [--seed N]");
                    return 2;
                }
                switch (args[i])
                {
                    case "--tcp": options.TcpPort = value; break;
                    case "--http": options.HttpPort = value; break;
                    case "--seed": options.Seed = value; break;
                }
            }
            GameServer server = new GameServer(options);
            server.Start();
            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => done.Set();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
