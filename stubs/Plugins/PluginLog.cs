// Where the stand-ins for the outside parts print what they do (the drone's frames, dialogs):
// standard output, unless the start says otherwise.
using System.IO;

public static class PluginLog
{
	public static TextWriter Output = System.Console.Out;

	public static void Print (string text) {
		lock (typeof (PluginLog)) Output.WriteLine (text);
	}
}
