// The example host: does Unity's part and no more. It points the stand-ins at Data/ and a writable folder
// (the first argument, else a folder under the system's temp folder), builds the scenes' objects (Scenes.cs),
// starts the first scene, runs frames and feeds the input read from standard input, one event a line:
//   frames N | click PATH | type PATH TEXT | key NAME | click-map X Y | drag-map X1 Y1 X2 Y2 [BUTTON] | scroll-map X Y DELTA
//   | dump | quit
using System;
using System.IO;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;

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
				case "drag-map":
					string[] d = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					DragMap(new Vector3(float.Parse(d[1]), float.Parse(d[2]), 0f), new Vector3(float.Parse(d[3]), float.Parse(d[4]), 0f),
						d.Length > 5 ? (int)Enum.Parse<PointerEventData.InputButton>(d[5], true) : 0);
					break;
				case "scroll-map":
					string[] s = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					ScrollMap(new Vector3(float.Parse(s[1]), float.Parse(s[2]), 0f), float.Parse(s[3]));
					break;
				case "dump": Console.WriteLine(UITest.Dump()); break;
				case "quit": Host.Quit = true; break;
				default: Console.WriteLine("unknown event: " + line); break;
			}
		}
		return 0;
	}

	// The button goes down at the first point (the pointer rests there a frame first), the pointer moves a cell a frame
	// to the second point and comes to rest there with a last small move, and the button goes up
	// (BUTTON: 0 or Left, 1 or Right, 2 or Middle).
	public static void DragMap(Vector3 from, Vector3 to, int button = 0)
	{
		Host.SetMouse(from);
		Host.Frame();
		Host.PressButton(button);
		Host.Frame();
		int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to)));
		for (int i = 1; i <= steps; i++)
		{
			Host.SetMouse(Vector3.Lerp(from, to, (float)i / steps));
			Host.Frame();
		}
		Host.SetMouse(to + new Vector3(0.01f, 0.01f, 0f));
		Host.Frame();
		Host.ReleaseButton(button);
		Host.Frame();
	}

	// The pointer rests at the point a frame, then the wheel turns by delta (positive: away from the player, zooming in).
	public static void ScrollMap(Vector3 at, float delta)
	{
		Host.SetMouse(at);
		Host.Frame();
		Host.Scroll(new Vector2(0f, delta));
		Host.Frame();
	}

	static void Report(bool landed)
	{
		if (!landed)
			Console.WriteLine("missed: " + UITest.LastError);
	}
}
