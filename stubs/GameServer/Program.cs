// Stands in for the game server: the console program. Serves on 127.0.0.1 at the port of the
// environment variable SHANGHAI_SERVER_PORT (default 8080) until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main()
		{
			string setting = Environment.GetEnvironmentVariable("SHANGHAI_SERVER_PORT");
			int port;
			if (!int.TryParse(setting, out port)) port = 8080;

			using (var server = new Server(port))
			{
				server.Start();
				Console.WriteLine("Game server stand-in on http://127.0.0.1:{0}/ (Ctrl+C stops it)", port);
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
		}
	}
}
