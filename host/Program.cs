// The example host: does Unity's part and no more. It points the stand-ins at Data/ and a writable folder
// (the first argument, else a folder under the system's temp folder), builds the scenes' objects (Scenes.cs),
// starts the first scene, runs frames and feeds the input read from standard input, one event a line:
//   frames N | click PATH | type PATH TEXT | key NAME | click-map X Y | dump | quit
using System;
using System.IO;
using FairyGUI;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string save = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "XiaWorld");
		Directory.CreateDirectory(save);
		Scenes.Start(Scenes.FindData(AppContext.BaseDirectory), save);
		string line;
		while (!Host.Quit && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
				continue;
			switch (w[0])
			{
				case "frames": Host.Frames(int.Parse(w[1])); break;
				case "click": Report(UITest.Click(w[1])); Host.Frame(); break;
				case "type": Report(UITest.Type(w[1], w.Length > 2 ? w[2] : "")); Host.Frame(); break;
				case "key": Host.PressKey(Enum.Parse<KeyCode>(w[1])); Host.Frame(); break;
				case "click-map":
					// the pointer rests there a frame before the click, as a real one does
					Host.SetMouse(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f));
					Host.Frame();
					Host.Click(0);
					Host.Frame();
					break;
				case "dump": Console.WriteLine(UITest.Dump()); break;
				case "quit": Host.Quit = true; break;
				default: Console.WriteLine("unknown event: " + line); break;
			}
		}
		return 0;
	}

	static void Report(bool landed)
	{
		if (!landed)
			Console.WriteLine("missed: " + UITest.LastError);
	}
}
