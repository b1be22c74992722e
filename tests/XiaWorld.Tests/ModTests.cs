using System;
using System.IO;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace XiaWorld.Tests
{
	// Mods as a player installs them: folders under the game's Mods folder, here in a copy of Data/ in a temporary folder.
	public class ModTests : IDisposable
	{
		/// <summary>
		/// Each test run gets its own folder under the temp path, so mods one test writes never
		/// reach another test or the shipped Data.
		/// </summary>
		readonly string data = Path.Combine(Path.GetTempPath(), "XiaWorldTests", Guid.NewGuid().ToString("N"), "Data");
		readonly StringWriter log = new StringWriter();
		/// <summary>
		/// Kept so Dispose can give the console back once prints have been caught in log.
		/// </summary>
		readonly TextWriter console = Console.Out;

		public ModTests()
		{
			string from = Scenes.FindData(AppContext.BaseDirectory);
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(data, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			// the mods are read once a run of the game: a fresh run here, and again for the tests after these
			ModsMgr.Instance = new ModsMgr();
			// Lua's print writes to the console, so from here on the log holds what the mods
			// print.
			Console.SetOut(log);
		}

		public void Dispose()
		{
			Console.SetOut(console);
			// Reset again so the next test reads the mods afresh, without this test's folders.
			ModsMgr.Instance = new ModsMgr();
		}

		// A mod folder with its Info.json and the files given (path under the mod, text).
		string Mod(string name, params string[] files)
		{
			string dir = Path.Combine(data, "Mods", name);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "Info.json"), "{\"Name\":\"" + name + "\",\"Enable\":true,\"Version\":1,\"Author\":\"Tester\"}");
			// The files come in pairs, a path under the mod then its text, so their count must be
			// even.
			for (int i = 0; i < files.Length; i += 2)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, files[i])));
				File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
			}
			return dir;
		}

		[Fact]
		public void AModsPrintReachesTheLogWithLuasStandardLibrary()
		{
			Mod("PrintMod", "Scripts/PrintMod.lua",
				"local mod = GameMain:NewMod('PrintMod')\n" +
				"function mod:OnInit()\n" +
				"\tprint('PrintMod starts', type(io.open), type(os.time))\n" +
				"end\n");
			Game.NewGame(data);
			// print separates its arguments with tabs; "function" for io.open and os.time shows
			// the io and os libraries are there.
			Assert.Contains("PrintMod starts\tfunction\tfunction", log.ToString());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AModsLuaWindowOpensAndItsLuaRunsUntilThePlayerClosesIt()
		{
			Mod("WindowMod", "Scripts/WindowMod.lua",
				"local mod = GameMain:NewMod('WindowMod')\n" +
				"function mod:OnInit()\n" +
				"\tlocal win = CS.Wnd_LuaWindowBase.CreateWindow('WindowMod')\n" +
				"\tfunction win:Init()\n" +
				"\t\tself.window.closeButton = self.window.contentPane\n" +
				"\t\tprint(self.Name .. ' Init')\n" +
				"\tend\n" +
				"\tfunction win:OnShown() print(self.Name .. ' OnShown') end\n" +
				"\tfunction win:OnUpdate(dt)\n" +
				"\t\tif self.updated == nil then print(self.Name .. ' OnUpdate') end\n" +
				"\t\tself.updated = true\n" +
				"\tend\n" +
				"\tfunction win:OnHide() print(self.Name .. ' OnHide') end\n" +
				"\twin.window:Show()\n" +
				"end\n");
			Game.NewGame(data);
			Assert.Contains("Window Wnd_LuaWindowBase (WindowEmpty)", UITest.Dump());
			foreach (string call in new[] { "Init", "OnShown", "OnUpdate" })
				Assert.Contains("WindowMod " + call, log.ToString());
			Assert.DoesNotContain("WindowMod OnHide", log.ToString());
			// Init made the content pane the close button, so a click on the window itself closes
			// it.
			Game.Click("Wnd_LuaWindowBase");
			Assert.DoesNotContain("Wnd_LuaWindowBase", UITest.Dump());
			Assert.Contains("WindowMod OnHide", log.ToString());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void LoadingASaveWhoseModIsMissingShowsTheModsHint()
		{
			string mod = Mod("StoneMod", "Settings/ThingDef/StoneMod.xml",
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ThingDefs>\n  <List>\n" +
				"    <ThingDef Name=\"Item_SpiritStone\" Parent=\"ItemBase\" Type=\"Item\">\n      <ThingName>灵石</ThingName>\n    </ThingDef>\n" +
				"  </List>\n</ThingDefs>\n");
			Game.NewGame(data);
			Map map = World.Instance.map;
			ThingMgr.Instance.AddItemThing(map.GetWalkableAround(map.BornCenter, 2), "Item_SpiritStone", map, 3);
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/存档");
			Game.Type("Wnd_Save/input", "灵石");
			Game.Click("Wnd_Save/n3");
			Assert.True(Game.RunUntil(() => UITest.Dump().Contains("存档完毕！"), 20));

			// the next run of the game, without the mod
			Directory.Delete(mod, true);
			// A new ModsMgr reads the Mods folder again, now without StoneMod.
			ModsMgr.Instance = new ModsMgr();
			Scenes.Start(data, Application.persistentDataPath);
			GameWatch.Instance.LoadFile = "灵石";
			SceneManager.LoadScene("GameWorld");
			Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "GameWorld", 10));
			// an old save (its version 0): the mod's stone, with no def now, is left out and the game loads with the hint
			Assert.True(Game.RunUntil(() => Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance.Runing, 200));
			// The expected text holds a backslash followed by n, not a line break.
			Assert.Contains("以下模组出现问题：\\n[丢失]StoneMod", UITest.Dump());
			Assert.Equal(0, Game.ItemCount("Item_SpiritStone"));
		}
	}
}
