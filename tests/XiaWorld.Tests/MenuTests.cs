using System;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace XiaWorld.Tests
{
	// The main menu reached again from a running game (System → back to the menu): the sandbox, the tutorial,
	// the settings and the update notes, each from its button.
	public class MenuTests
	{
		// A running game left through the system menu's 返回主菜单, until the main menu shows.
		static void BackToMenu(bool taught = false)
		{
			// the game as first started: its menu asks for the key on the first opening only; then behind the check
			Scenes.Start(Scenes.FindData(AppContext.BaseDirectory), Path.Combine(Path.GetTempPath(), "XiaWorldTests", Guid.NewGuid().ToString("N")));
			// One frame lets the first scene start before NewGame starts again with its own
			// folder.
			Host.Frame();
			Game.NewGame();
			Game.CloseOpeningNotes();
			// the basic lessons done unlock the sandbox button
			if (taught)
				GlobleDataMgr.Instance.SetInt("Teach", 1);
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/返回主菜单");
			Game.Click("Wnd_Message/n30");
			Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.First && Wnd_MainMenu.Instance != null && Wnd_MainMenu.Instance.isShowing, 100));
			// Only exceptions thrown from the menu on count in each test.
			Host.Exceptions.Clear();
		}

		// The sandbox (太虚幻境) started from the menu on the smallest map, the sect named as it asks.
		static void StartSandbox()
		{
			BackToMenu(true);
			Game.Click("Wnd_MainMenu/n67");
			Game.Click("Wnd_MainMenu/n15");
			// The first entry of the size box, the smallest map.
			Game.Click("ComboBoxPopup/0");
			Game.Click("Wnd_MainMenu/n17");
			Assert.True(Game.RunUntil(() => Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance.Runing, 1000));
			Assert.Equal(g_emGameMode.Build, World.Instance.GameMode);
			// The sect's name is asked for first; the build menu shows once it is given.
			Game.Type("Wnd_Message/input", "太虚宗");
			Game.Click("Wnd_Message/n27");
			Assert.True(Wnd_GameMain.Instance.UIInfo.m_buildmenu.visible);
		}

		[Fact]
		public void SandboxStartsWithItsPuppetsAndTheBuildMenusSpawnList()
		{
			StartSandbox();
			// no disciples, five puppets
			Assert.Equal(5, World.Instance.map.Things.GetPlayerActiveNpcs().Count(n => n.IsPuppet && n.GetName() == "太虚傀儡"));
			Assert.DoesNotContain(World.Instance.map.Things.GetPlayerActiveNpcs(), n => !n.IsPuppet);

			// the sandbox builds at once: a wall placed next to a puppet stands finished
			int key = Game.FreeCellNear(World.Instance.map.Things.GetPlayerActiveNpcs().First(), 3, 0);
			Game.ChooseBuilding("Building_Wall");
			Game.ClickMap(key);
			// One short frame is enough, since a sandbox building stands at once.
			Host.Frame(0.1f);
			BuildingThing wall = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
			Assert.Equal(g_emBuildingState.Working, wall.BuildingState);
			// Escape leaves build mode before the F10 key.
			Host.PressKey(KeyCode.Escape);
			Host.Frame();

			// F10 opens the GM window on the test menu
			Host.PressKey(KeyCode.F10);
			Host.Frame();
			Assert.True(Wnd_GM.Instance.isShowing);
			Assert.Equal("刷道具", Wnd_GM.Instance.UIInfo.m_n53.GetChildAt(0).asButton.title);
			Game.Click("Wnd_GM/frame/n5");

			// the build menu's 生成物品 opens the spawn list; an item from it lands on the map
			Game.Click("Wnd_GameMain/buildmenulist/3");
			Assert.True(Wnd_GM.Instance.isShowing);
			Assert.Equal("生成物品", Wnd_GM.Instance.UIInfo.m_frame.title);
			Assert.Equal("普通物品", Wnd_GM.Instance.UIInfo.m_n53.GetChildAt(0).asButton.title);
			GButton first = Wnd_GM.Instance.UIInfo.m_n54.GetChildAt(0).asButton;
			int items = ThingMgr.Instance.GetThingList(g_emThingType.Item).Count(t => t.def.ThingName == first.title && t.AtG);
			Game.Click("Wnd_GM/n54/0");
			Assert.Equal(items + 1, ThingMgr.Instance.GetThingList(g_emThingType.Item).Count(t => t.def.ThingName == first.title && t.AtG));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SandboxBarChangesTheHourTheSeasonAndTheWeather()
		{
			StartSandbox();
			// each button opens its choices; the choice is clickable once the window has settled, and closes it
			void Choose(string button, int choice)
			{
				Game.Click("Wnd_GameMain/buildmenulist/" + button);
				// The click itself is retried: until the window settles it fails, and it is tried
				// up to 6 times. The message is the last failure's.
				Assert.True(Game.RunUntil(() => UITest.Click("Wnd_StorySelect/selection/" + choice), 5), UITest.LastError);
				Assert.True(Game.RunUntil(() => !GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect), 5));
			}

			// 时间变化 → 黄昏: six in the evening
			Choose("0", 2);
			// Six in the evening, with half an hour of leeway for the frames that have run.
			Assert.InRange(World.Instance.DayHour, 18f, 18.5f);
			// 季节变化 → 秋
			Choose("1", 2);
			Assert.Equal(g_emSeason.Autumn, World.Instance.Weather.GetSeason());
			// A change of season leaves the hour as it was.
			Assert.InRange(World.Instance.DayHour, 18f, 18.5f);
			// 天气变化 → 下雪
			Assert.DoesNotContain(World.Instance.Weather.Weathers, w => w.Name == "Snow");
			Choose("2", 3);
			Assert.Contains(World.Instance.Weather.Weathers, w => w.Name == "Snow");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TutorialUnlocksTheClassicModeAfterQuittingAndStartingAgain()
		{
			BackToMenu();
			Game.Click("Wnd_MainMenu/n32");
			Assert.True(Game.RunUntil(() => Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance.Runing, 1000));
			Host.Quit = false;

			// started again on the same writable folder: the classic button starts a game
			Scenes.Start(Scenes.FindData(AppContext.BaseDirectory), Application.persistentDataPath);
			Assert.True(Game.RunUntil(() => Wnd_MainMenu.Instance != null && Wnd_MainMenu.Instance.isShowing, 10));
			Game.Click("Wnd_MainMenu/n6");
			Game.Click("Wnd_MainMenu/n17");
			Assert.True(Game.RunUntil(() => Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance.Runing, 1000));
			Assert.Equal(g_emGameMode.Normal, World.Instance.GameMode);
		}

		[Fact]
		public void SettingChangedOnTheMenuIsKeptAfterQuittingAndStartingAgain()
		{
			BackToMenu();
			Game.Click("Wnd_MainMenu/n12");
			Assert.True(Wnd_Setting.Instance.isShowing);
			Game.Type("Wnd_Setting/music", "40");
			Game.Type("Wnd_Setting/save", "25");
			Game.Click("Wnd_Setting/frame/n5");
			Game.Click("Wnd_MainMenu/n10");
			// The menu's n10 asks the host to quit.
			Assert.True(Host.Quit);

			// started again on the same writable folder: the settings window shows what was set
			Scenes.Start(Scenes.FindData(AppContext.BaseDirectory), Application.persistentDataPath);
			Assert.True(Game.RunUntil(() => Wnd_MainMenu.Instance != null && Wnd_MainMenu.Instance.isShowing, 10));
			// 40 on the 0–100 slider is kept as a volume of 0.4.
			Assert.Equal(0.4f, GameWatch.Instance.MusicVolume, 3);
			Game.Click("Wnd_MainMenu/n12");
			Assert.Contains("music: Slider value=40/100", UITest.Dump());
			// The save slider runs 0–60, so 25 is kept as set.
			Assert.Contains("save: Slider value=25/60", UITest.Dump());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void UpdateButtonShowsTheUpdatePanelAndItsButtonTheUpdateNotes()
		{
			BackToMenu();
			Game.Click("Wnd_MainMenu/n46");
			// Index 1 of the "Update" controller is the update panel.
			Assert.Equal(1, Wnd_MainMenu.Instance.contentPane.GetController("Update").selectedIndex);
			Assert.Contains("n26: Button \"知道了\"", UITest.Dump());
			Game.Click("Wnd_MainMenu/n26");
			Assert.Contains(GRoot.inst.GetChildren(), w => w is Wnd_Update && w.visible);
			Game.Click("Wnd_Update/frame/n5");
			Game.Click("Wnd_MainMenu/updatebg/n5");
			// Once closed, the panel's 知道了 button is gone from the dump.
			Assert.DoesNotContain("n26: Button", UITest.Dump());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TutorialLoadsItsSaveAndTheFirstLessonRuns()
		{
			BackToMenu();
			Game.Click("Wnd_MainMenu/n32");
			Assert.True(Game.RunUntil(() => Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance.Runing, 1000));
			Assert.True(GameMain.Instance.TeachMode);
			Assert.Equal(g_emGameError.None, GameWatch.Instance.Error);
			// the opening's talk read, then the lesson's card closed
			Assert.True(Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					UITest.Click("Wnd_TalkPanel/n75");
				return Wnd_Teach.Instance.isShowing;
			}, 500));
			Game.Click("Wnd_Teach/n93");

			// the lesson: its panel, the arrow at the junior sister; a click on her on the map selects her
			Assert.True(Game.RunUntil(() => Wnd_Arrow.Instance.isShowing, 20));
			Assert.Equal("查看情绪面板", Wnd_GameMain.Instance.UIInfo.m_TeachPanel.title);
			// She is found by her ID in the tutorial's save.
			Npc sister = (Npc)ThingMgr.Instance.FindThingByID(118757);
			int[] p = GridMgr.Inst.Key2P(sister.Key);
			Host.SetMouse(new Vector3(p[0] + 0.5f, p[1] + 0.5f, 0));
			Host.Frame();
			Host.Click(0);
			// Frames of 1/30 s: 20 of them are under a game second.
			Assert.True(Game.RunUntil(() => Wnd_TeachMash.Instance.isShowing, 20, 1f / 30f));
			Assert.Same(sister, UILogicMode_Select.Instance.CurSelectThing);
			Assert.False(Wnd_Arrow.Instance.isShowing);

			// the mask leads through her info window's mood tab and closes with it
			Game.Click("Wnd_GameMain/thinginfo/NpcInfoBnts/0");
			Assert.True(Wnd_NpcInfo.Instance.isShowing);
			// Short frames let the mask follow each step before the next click.
			Game.RunUntil(() => false, 10, 1f / 30f);
			Game.Click("Wnd_NpcInfo/NpcInfoBnts/1");
			Game.RunUntil(() => false, 10, 1f / 30f);
			Game.Click("Wnd_NpcInfo/n116");
			Game.RunUntil(() => false, 10, 1f / 30f);
			Game.Click("Wnd_NpcInfo/frame/n5");
			Assert.True(Game.RunUntil(() => !Wnd_GameMain.Instance.UIInfo.m_TeachPanel.visible && Wnd_TalkPanel.Instance.isShowing, 20, 1f / 30f));
			Assert.False(Wnd_TeachMash.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}
	}
}
