// Stand-in for the game room web services: the console entry point; port from the first argument, else
// GAMEROOM_PORT, else 5080. Runs until Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameRoomServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string text = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMEROOM_PORT");
			int port = 5080;
			if (!string.IsNullOrEmpty(text) && (!int.TryParse(text, out port) || port < 0 || port > 65535))
			{
				Console.Error.WriteLine("GameRoomServer: bad port '" + text + "'");
				return 2;
			}
			using (var stop = new ManualResetEventSlim())
			using (var server = new GameRoomServer(port))
			using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
			{
				server.Log = Console.WriteLine;
				server.Start();
				Console.WriteLine("GameRoomServer: listening on http://127.0.0.1:" + server.Port + "/");
				stop.Wait();
				Console.WriteLine("GameRoomServer: stopping");
			}
			return 0;
		}
	}
}
