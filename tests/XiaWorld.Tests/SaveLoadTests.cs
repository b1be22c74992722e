using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace XiaWorld.Tests
{
	/// <summary>
	/// Each test starts a new game; saves are files under persistentDataPath/saves named by the
	/// save's name plus ".save".
	/// </summary>
	public class SaveLoadTests
	{
		static string SaveFile(string name)
		{
			return Path.Combine(Application.persistentDataPath, "saves", name + ".save");
		}

		// The file is written and the save's steps are over (the autosave writes the file on a thread of its own).
		static bool Saved(string name)
		{
			return File.Exists(SaveFile(name)) && !GameWatch.Instance.Saving && GameWatch.Instance.CoroutineTip == null;
		}

		// What a save must keep: the time, the NPCs with their names and places, the items, buildings and areas, the terrain.
		static string Snapshot()
		{
			World w = World.Instance;
			Map map = w.map;
			List<string> lines = new List<string>();
			lines.AddRange(map.Things.GetActiveNpcs().Select(n => string.Join(" ", "npc", n.Name, n.Key, n.Sex, n.Age, n.Rank, n.IsDisciple, n.PropertyMgr.MoodData.RealMoodValue,
				string.Join(",", Enum.GetValues(typeof(g_emEquipType)).Cast<g_emEquipType>().Select(e => n.Equip.GetEquip(e)).Where(e => e != null).Select(e => e.def.Name)))));
			lines.AddRange(map.Things.GetItems().Select(t => "item " + t.def.Name + " " + t.Count + " " + t.Key));
			lines.AddRange(map.Things.GetBuildings().Select(t => "building " + t.def.Name + " " + t.Key));
			AreaMgr.Instance.CheckArea(a =>
			{
				// The grid keys are ordered, so an area compares equal whatever order its grids
				// come back in after loading.
				lines.Add("area " + a.def.Name + " " + string.Join(",", a.m_lisGrids.OrderBy(k => k)));
				return false;
			});
			// The ordinal sort means only the contents are compared, not the order in which the
			// managers hand back NPCs, things and areas.
			lines.Sort(StringComparer.Ordinal);
			StringBuilder sb = new StringBuilder();
			// The clock and the gong list stay on the first line, outside the sort.
			sb.Append("day ").Append(w.DayCount).Append(" time ").Append(w.TolSecond).Append(" gongs ").Append(string.Join(",", SchoolMgr.Instance.GongList)).Append('\n');
			sb.Append(string.Join("\n", lines)).Append('\n');
			// The terrain is written one text row per map row, with a newline after the last key
			// of each row. With Size 3, keys 0 1 2 form the first line and 3 4 5 the second.
			for (int key = 0; key < map.Size * map.Size; key++)
				sb.Append(map.Terrain.GetTerrainName(key)).Append(key % map.Size == map.Size - 1 ? '\n' : ' ');
			return sb.ToString();
		}

		// The disciples' heads the game's main window lists.
		static string ShownNpcs()
		{
			GList list = Wnd_GameMain.Instance.UIInfo.m_lisNpcs;
			return string.Join(",", Enumerable.Range(0, list.numChildren).Select(i => list.GetChildAt(i).text).OrderBy(s => s, StringComparer.Ordinal));
		}

		// The main menu's load list, as its load button's handler sets GameWatch from the chosen save's head, then the
		// "GameWorld" scene. (The list itself is shown past the main menu's key check, which the tests do not pass.)
		static void StartLoading(string name)
		{
			Scenes.Start(Scenes.FindData(AppContext.BaseDirectory), Application.persistentDataPath, false);
			GameWatch watch = new GameObject("GameWatch").AddComponent<GameWatch>();
			// The head is read from the file the save wrote, and its version and mode go to
			// GameWatch as the load handler sets them.
			SaveMgr.SaveHead head = GameUlt.GetFileHead(GFileUtil.LocateFile(string.Format("/saves/{0}.save", name)));
			watch.RealMode = false;
			watch.NewbeeMode = false;
			watch.LoadFile = name;
			watch.LoadVersion = head.V;
			watch.Mode = head.M;
			SceneManager.LoadScene("GameWorld");
		}

		static bool GameShown()
		{
			return Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance != null && MainManager.Instance.Runing;
		}

		[Fact]
		public void SavedFromTheSystemMenuAndLoadedBackTheWorldIsTheSame()
		{
			Game.NewGame();
			Assert.True(Game.RunUntil(() => World.Instance.TolSecond > 120, 1000));
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/存档");
			// a storage area beside the sect's start, as the area tool makes one (the save window has paused the game)
			Map map = World.Instance.map;
			// Each candidate is a block 3 grids wide and 2 high, starting d grids right of
			// BornCenter: i%3 is the column and i/3 the row, a row being map.Size keys. With d =
			// 4, i = 4 gives BornCenter + 5 + map.Size. The first block whose six grids are
			// walkable and empty is used, and a null thing list counts as empty. First throws if
			// none of the 20 blocks fits.
			int[] keys = Enumerable.Range(4, 20).Select(d => Enumerable.Range(0, 6).Select(i => map.BornCenter + d + i % 3 + (i / 3) * map.Size).ToArray())
				.First(ks => ks.All(k => map.CheckGridWalkAble(k) && (map.Things.GetThingsAtGrid(k) ?? new List<Thing>()).Count == 0));
			AreaBase storage = AreaMgr.Instance.CreateArea("Storage", keys[0], map);
			foreach (int k in keys)
				storage.AddGrid(k);
			// The snapshot is taken after the area is made and before saving, so the area is among
			// what must come back.
			string saved = Snapshot();
			string shown = ShownNpcs();
			Game.Type("Wnd_Save/input", "青云门");
			Game.Click("Wnd_Save/n3");
			Assert.True(Game.RunUntil(() => UITest.Dump().Contains("存档完毕！"), 20));
			Assert.True(File.Exists(SaveFile("青云门")));
			Assert.Empty(Host.Exceptions);

			StartLoading("青云门");
			Assert.True(Game.RunUntil(GameShown, 1000));
			Assert.Equal(g_emGameError.None, GameWatch.Instance.Error);
			Assert.Equal(saved, Snapshot());
			Assert.Empty(Host.Exceptions);
			// the loaded game goes on, and its main window lists the same disciples
			float t = World.Instance.TolSecond;
			Assert.True(Game.RunUntil(() => ShownNpcs() == shown, 20));
			Assert.True(World.Instance.TolSecond > t);
		}

		[Fact]
		public void AutosaveWritesAtTheIntervalSetInTheSettingsAndTheGlobalDataKeepsItsIndex()
		{
			Game.NewGame();
			// the opening saves once, a few seconds in
			Assert.True(File.Exists(SaveFile("AutoSave1")));
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/系统设置");
			Game.Type("Wnd_Setting/save", "1");
			Game.Click("Wnd_Setting/frame/n5");
			Assert.True(Game.RunUntil(() => Saved("AutoSave2"), 150));
			// These two waits bound the interval from both sides: no third autosave within 100
			// more steps, yet one within the 40 after that.
			Assert.False(Game.RunUntil(() => File.Exists(SaveFile("AutoSave3")), 100));
			Assert.True(Game.RunUntil(() => Saved("AutoSave3"), 40));
			SaveMgr.SaveHead head = GameUlt.GetFileHead(SaveFile("AutoSave3"));
			Assert.Equal(g_emGameMode.Normal, head.M);
			// The head's version is the application version read as a float.
			Assert.Equal(float.Parse(Application.version), head.V);
			// the global data on disk carries the index on to the next run
			GlobleDataMgr.LoadData();
			Assert.Equal(4, GlobleDataMgr.Instance.GetAutoSaveIndexNoAdd());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void LoadingAMissingOrBrokenSaveGoesBackToTheMenuWithTheLoadFailure()
		{
			// a save cut short: the head the game wrote, half of the packed world
			Game.NewGame();
			string folder = Application.persistentDataPath;
			byte[] save = File.ReadAllBytes(SaveFile("AutoSave1"));
			File.WriteAllBytes(SaveFile("broken"), save.Take(save.Length / 2).ToArray());
			foreach (string name in new[] { "nothing", "broken" })
			{
				// the first scene, with GameWatch and the main menu; its load handler's fields set behind the key check
				Scenes.Start(Scenes.FindData(AppContext.BaseDirectory), folder);
				GameWatch.Instance.LoadFile = name;
				SceneManager.LoadScene("GameWorld");
				// Waiting for GameWorld first makes sure the menu seen next is a return from the
				// failed load, not the first scene still showing.
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "GameWorld", 10));
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.First && Wnd_MainMenu.Instance != null && Wnd_MainMenu.Instance.isShowing, 200));
				Assert.Contains("存档读取失败", UITest.Dump());
				// A failed load shows its message but leaves GameWatch's error at None.
				Assert.Equal(g_emGameError.None, GameWatch.Instance.Error);
			}
		}

		[Fact]
		public void SaveWindowListsTheNamedSavesAsksBeforeOverwritingOrDeletingOneAndWantsAName()
		{
			Game.NewGame();
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/存档");
			// the opening's autosave is not among the saves the window lists
			Assert.True(File.Exists(SaveFile("AutoSave1")));
			Assert.Equal(0, Wnd_Save.Instance.contentPane.GetChild("n2").asList.numChildren);
			// A name of blanks only counts as no name.
			Game.Type("Wnd_Save/input", "  ");
			Game.Click("Wnd_Save/n3");
			Assert.Contains("请输入存档名", UITest.Dump());
			Game.Click("Wnd_Message/n27");
			Game.Type("Wnd_Save/input", "甲");
			Game.Click("Wnd_Save/n3");
			Assert.True(Game.RunUntil(() => UITest.Dump().Contains("存档完毕！"), 20));
			DateTime written = File.GetLastWriteTimeUtc(SaveFile("甲"));
			Game.Click("Wnd_Message/n27");
			Game.Click("Wnd_Save/frame/n5");

			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/存档");
			Assert.Contains("[0]: Button \"甲\"", UITest.Dump());
			Game.Type("Wnd_Save/input", "甲");
			Game.Click("Wnd_Save/n3");
			Assert.Contains("确定要覆盖存档甲吗？", UITest.Dump());
			Game.Click("Wnd_Message/n31");
			// These ten steps never end early, so a save begun despite the refusal would have had
			// time to write.
			Game.RunUntil(() => false, 10);
			Assert.Equal(written, File.GetLastWriteTimeUtc(SaveFile("甲")));
			// Saving under the same name asks again; this time it is confirmed and the file is
			// rewritten.
			Game.Click("Wnd_Save/n3");
			Game.Click("Wnd_Message/n30");
			Assert.True(Game.RunUntil(() => File.GetLastWriteTimeUtc(SaveFile("甲")) > written && UITest.Dump().Contains("存档完毕！"), 20));
			Game.Click("Wnd_Message/n27");
			// n113 in the list's first row deletes that save.
			Game.Click("Wnd_Save/n2/0/n113");
			Assert.Contains("确定要删除存档甲吗？这将不可逆转。", UITest.Dump());
			Game.Click("Wnd_Message/n30");
			Assert.False(File.Exists(SaveFile("甲")));
			Assert.Equal(0, Wnd_Save.Instance.contentPane.GetChild("n2").asList.numChildren);
			Assert.Empty(Host.Exceptions);
		}
	}
}
