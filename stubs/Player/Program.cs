// The start's command line: dotnet run --project stubs/Player -- <scene>
// It loads the scene, then runs the frame loop and the typed commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
	public static int Main (string[] args)
	{
		string scene = args.Length > 0 ? args [0] : "VALLATROMainScene";
		if (scene == "-h" || scene == "--help") {
			Console.WriteLine ("usage: Player <scene>, then commands on standard input:\n" + Player.Commands);
			return 0;
		}
		var lines = new BlockingCollection<string> ();
		var reader = new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null) lines.Add (line);
			lines.CompleteAdding ();
		}) { IsBackground = true };
		Player player = Player.Start (scene);
		player.Wait (0.2);
		reader.Start ();
		while (!player.Ended) {
			string line;
			if (lines.TryTake (out line, 10)) {
				Console.WriteLine ("> " + line);
				string output = player.Run (line);
				if (output != "") Console.WriteLine (output);
			} else if (lines.IsCompleted) {
				break;
			} else {
				player.Frame ();
			}
		}
		player.Stop ();
		return 0;
	}
}
