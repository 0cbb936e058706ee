// Stand-in for the game's server (a game's server is not rebuilt): runs GameServerStandIn on its own,
// `dotnet run --project stubs/GameServer -- [port]` (port 10180 by default, the port of the game's fixed address),
// printing each request and reply until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 10180;
			using (var server = new GameServerStandIn(port))
			{
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
				server.Log = Console.WriteLine;
				server.Start();
				Console.WriteLine("Game server stand-in on " + server.Url + " (start the game with FENBETIA_SERVER_URL=" + server.Url + ")");
				stop.Wait();
			}
		}
	}
}
