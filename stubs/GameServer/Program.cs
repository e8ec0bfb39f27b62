// Stand-in for the game's server, as its own program: `GameServer PORT` serves until killed (Ctrl+C).
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("usage: GameServer PORT");
                return 2;
            }

            var host = new GameServerHost(port);
            host.Start();
            Console.WriteLine("GameServer listening on " + host.Url);

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
