// A plain stand-in for the game's server: the console program that runs GameServer.Server.
// Usage: GameServer [PORT]; without a port it takes the one in host.txt next to the program.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer {
    public static class Program {
        public static void Main(string[] args) {
            int port = args.Length > 0
                ? int.Parse(args[0])
                : new Uri(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "host.txt")).Trim()).Port;
            var server = new Server(port);
            server.Start();
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
            // Runs until killed, with or without a console.
            Task.Delay(Timeout.Infinite).Wait();
        }
    }
}
