using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;
using Xunit;

namespace XiaWorld.Tests
{
	// The game's windows, opened as the player opens them (the main window's menu and buttons, the NPC heads, the
	// thing info panel, keys) in a running game, showing what they should and doing their main action.
	public class WindowTests
	{
		// A new game with the opening's last notes (the first gong's message and its gong window) closed.
		static void Start()
		{
			Game.NewGame();
			Game.CloseOpeningNotes();
			Host.Exceptions.Clear();
		}

		static void CloseTip()
		{
			Game.RunUntil(() =>
			{
				if (UILogicMgr.Instance != null && Wnd_TalkPanel.Instance.isShowing)
					UITest.Click("Wnd_TalkPanel/Txt");
				return UILogicMgr.Instance == null || !Wnd_TalkPanel.Instance.isShowing;
			}, 50);
		}

		// A click as the player's, then the tip a window shows on its first opening read and closed (a click anywhere).
		static void Click(string path)
		{
			Game.Click(path);
			CloseTip();
		}

		// The window's part of the screen as UITest.Dump shows it (its shown children, two spaces in per level).
		static string Shown(string window)
		{
			string dump = UITest.Dump();
			int i = dump.IndexOf("Window " + window + " ");
			Assert.True(i >= 0, window + " is not shown:\n" + dump);
			int end = dump.IndexOf("\nWindow ", i + 1);
			return end < 0 ? dump.Substring(i) : dump.Substring(i, end - i);
		}

		static void Press(KeyCode key)
		{
			Host.PressKey(key);
			Host.Frame();
			CloseTip();
		}

		[Fact]
		public void WorkWindowTurnsAWorkOffAndPutsTheChosenWorkFirst()
		{
			Start();
			Click("Wnd_GameMain/MainMenu/Works");
			Assert.True(Wnd_NpcWork.Instance.isShowing);
			UI_NpcWorkCheckList row = (UI_NpcWorkCheckList)Wnd_NpcWork.Instance.UIInfo.m_n15.GetChildAt(0);
			Npc npc = ThingMgr.Instance.NpcList.First(n => n.Name == row.m_n14.text);
			Assert.Equal(World.Instance.map.Things.GetPlayerActiveNpcs().Count, Wnd_NpcWork.Instance.UIInfo.m_n15.numItems);

			// the special-attention box: the chosen work goes before the others (priority 2, the others 3)
			Assert.Equal(3, npc.JobEngine.BehaviouSetting[g_emBehaviourWorkKind.Treat]);
			Click("Wnd_NpcWork/n15/0/n17");
			Click("ComboBoxPopup/1");
			Assert.Equal(g_emBehaviourWorkKind.Treat, npc.JobEngine.VipWork);
			Assert.Equal(2, npc.JobEngine.BehaviouSetting[g_emBehaviourWorkKind.Treat]);

			// the cells follow the work headers; the second header is the doctor's work; a click turns it off
			Assert.Equal(GameDefine.GetWorkName(g_emBehaviourWorkKind.Treat, false), ((GLabel)Wnd_NpcWork.Instance.UIInfo.m_n23.GetChildAt(1)).title);
			GButton cell = (GButton)((UI_NpcWorkCheckList)Wnd_NpcWork.Instance.UIInfo.m_n15.GetChildAt(0)).m_n13.GetChildAt(1);
			Assert.True(cell.selected);
			Click("Wnd_NpcWork/n15/0/n13/1");
			Assert.False(cell.selected);
			Assert.Equal(-2, npc.JobEngine.BehaviouSetting[g_emBehaviourWorkKind.Treat]);

			Press(KeyCode.T);
			Assert.False(Wnd_NpcWork.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TimePlanInTheWorkWindowSetsTheSchoolsHourWhenTheWindowCloses()
		{
			Start();
			Click("Wnd_GameMain/MainMenu/Works");
			// the plan's tenth cell is the hour 10: free time
			UI_TimePlanLable cell = (UI_TimePlanLable)Wnd_NpcWork.Instance.UIInfo.m_n24.m_n25.GetChildAt(9);
			Assert.Equal("10", cell.m_n112.text);
			Assert.Equal(g_emTimePlanning.Free, SchoolMgr.Instance.TimePlanning[10]);
			Assert.Equal((int)g_emTimePlanning.Free, cell.m_Kind.selectedIndex);

			Click("Wnd_NpcWork/n24/n25/9");
			Click("pop_selectTimePlan/n27/" + (int)g_emTimePlanning.Sleep);
			Assert.False(GRoot.inst.hasAnyPopup);
			Assert.Equal((int)g_emTimePlanning.Sleep, cell.m_Kind.selectedIndex);
			Assert.Equal(g_emTimePlanning.Free, SchoolMgr.Instance.TimePlanning[10]);

			Click("Wnd_NpcWork/frame/n5");
			Assert.False(Wnd_NpcWork.Instance.isShowing);
			Assert.Equal(g_emTimePlanning.Sleep, SchoolMgr.Instance.TimePlanning[10]);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void NpcHeadSelectsTheNpcAndItsInfoWindowsTabsSwitchThePanels()
		{
			Start();
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs().First(n => n.Name == ((GButton)Wnd_GameMain.Instance.UIInfo.m_lisNpcs.GetChildAt(0)).title);
			Click("Wnd_GameMain/lisNpcs/0");
			Assert.Same(npc, UILogicMode_Select.Instance.CurSelectThing);
			UI_Panel_ThingInfo info = Wnd_GameMain.Instance.UIInfo.m_thinginfo;
			Assert.Equal("npc", info.m_Mode.selectedPage);
			Assert.Equal(npc.Name, info.m_n12.text);

			// the info panel's equipment tab opens the NPC window on its equipment page
			Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Equpt");
			UI_NpcInfo win = Wnd_NpcInfo.Instance.UIInfo;
			Assert.True(Wnd_NpcInfo.Instance.isShowing);
			Assert.Equal(npc.GetName(), win.m_frame.title);
			Assert.Equal(4, win.m_Mode.selectedIndex);
			Assert.Contains("\n  equpt:", Shown("Wnd_NpcInfo"));
			Assert.DoesNotContain("\n  NpcInfo:", Shown("Wnd_NpcInfo"));

			// the window's own tabs switch its page
			Click("Wnd_NpcInfo/NpcInfoBnts/Health");
			Assert.Equal(2, win.m_Mode.selectedIndex);
			Assert.Contains("\n  Heath:", Shown("Wnd_NpcInfo"));
			Assert.DoesNotContain("\n  equpt:", Shown("Wnd_NpcInfo"));
			Assert.Contains("健康", win.m_Heath.m_state.text);
			Click("Wnd_NpcInfo/NpcInfoBnts/Mood");
			Assert.Equal(1, win.m_Mode.selectedIndex);
			Assert.Contains("\n  n116:", Shown("Wnd_NpcInfo"));
			Assert.Contains("\n  n121:", Shown("Wnd_NpcInfo"));
			Assert.DoesNotContain("\n  Heath:", Shown("Wnd_NpcInfo"));

			// the same tab in the info panel closes it again; the panel's keys (C F H X Z) open the pages in its tabs' order
			Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Mood");
			Assert.False(Wnd_NpcInfo.Instance.isShowing);
			Press(KeyCode.X);
			Assert.True(Wnd_NpcInfo.Instance.isShowing);
			Assert.Equal(3, win.m_Mode.selectedIndex);
			Assert.Contains("\n  Practice:", Shown("Wnd_NpcInfo"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void EscapeOpensTheSystemMenuWhoseSettingsKeepTheVolumeAndAutosaveInterval()
		{
			Start();
			Press(KeyCode.Escape);
			Assert.Contains("Popup PopupMenu", UITest.Dump());
			Click("PopupMenu/list/系统设置");
			Assert.True(Wnd_Setting.Instance.isShowing);
			Game.Type("Wnd_Setting/music", "40");
			Game.Type("Wnd_Setting/save", "25");
			Assert.Equal(0.4f, GameWatch.Instance.MusicVolume, 3);
			Assert.Equal(25, PlayerPrefs.GetInt("AutoSaveTime"));
			Assert.Equal(25f, GameWatch.Instance.GetAutoSaveTime());

			// Escape closes the window on top; the next Escape opens the menu again, and the window shows the kept values
			Press(KeyCode.Escape);
			Assert.False(Wnd_Setting.Instance.isShowing);
			Assert.DoesNotContain("Popup PopupMenu", UITest.Dump());
			Press(KeyCode.Escape);
			Click("PopupMenu/list/系统设置");
			Assert.Contains("music: Slider value=40/100", Shown("Wnd_Setting"));
			Assert.Contains("save: Slider value=25/60", Shown("Wnd_Setting"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SystemMenuAsksBeforeLeavingAndGoesBackToTheMainMenu()
		{
			Start();
			Click("Wnd_GameMain/MainMenu/System");
			Click("PopupMenu/list/退出游戏");
			Assert.Contains("退出将会丢失所有未保存的进度", Shown("Wnd_Message"));
			Click("Wnd_Message/n31");
			Assert.DoesNotContain("Window Wnd_Message ", UITest.Dump());
			Assert.False(Host.Quit);
			Assert.True(Wnd_GameMain.Instance.isShowing);

			Click("Wnd_GameMain/MainMenu/System");
			Click("PopupMenu/list/返回主菜单");
			Assert.Contains("返回主菜单将会丢失所有未保存的进度", Shown("Wnd_Message"));
			Click("Wnd_Message/n30");
			Assert.True(Game.RunUntil(() => Wnd_MainMenu.Instance != null && Wnd_MainMenu.Instance.isShowing, 50));
			Assert.Null(UILogicMgr.Instance);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BugReportWindowWritesTheReportBesideTheSaves()
		{
			Start();
			Click("Wnd_GameMain/MainMenu/System");
			Click("PopupMenu/list/问题上报");
			Assert.True(Wnd_Bug.Instance.isShowing);
			Game.Type("Wnd_Bug/n98", "门人不动");
			Game.Type("Wnd_Bug/n97", "第一天门人站着不动");
			Click("Wnd_Bug/n99");
			Assert.False(Wnd_Bug.Instance.isShowing);
			string dir = System.IO.Path.Combine(Application.persistentDataPath, "saves", "bugs");
			Assert.True(Game.RunUntil(() => !GameWatch.Instance.isSubmitting, 20));
			string report = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(dir, "Bug *.txt").Single());
			Assert.StartsWith("门人不动\n第一天门人站着不动\n", report);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void CameraModeHidesTheMainWindowUntilItCloses()
		{
			Start();
			Click("Wnd_GameMain/MainMenu/System");
			Click("PopupMenu/list/拍照模式");
			Assert.True(Wnd_Camera.Instance.isShowing);
			Assert.False(Wnd_GameMain.Instance.isShowing);
			Click("Wnd_Camera/frame/n5");
			Assert.False(Wnd_Camera.Instance.isShowing);
			Assert.True(Wnd_GameMain.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SchoolWindowChoosesTheSchoolsNameSuffix()
		{
			Start();
			Press(KeyCode.G);
			Assert.True(Wnd_School.Instance.isShowing);
			Click("Wnd_School/n114");
			Assert.Contains("请选择门派后缀", Shown("Wnd_SelectCommon"));
			Click("Wnd_SelectCommon/n25/11");
			Click("Wnd_SelectCommon/n27");
			Assert.DoesNotContain("Window Wnd_SelectCommon ", UITest.Dump());
			Assert.Equal("门", SchoolMgr.Instance.Suffix);
			Assert.EndsWith("门", SchoolMgr.Instance.Name);

			Press(KeyCode.G);
			Assert.False(Wnd_School.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WorldWindowShowsAPlacesInfoWhenItIsClickedAndItsThanksBoard()
		{
			Start();
			Press(KeyCode.M);
			Assert.True(Wnd_World.Instance.isShowing);
			string place = PlacesMgr.Instance.Places.First(p => p.Value.UnLock).Key;
			var def = PlacesMgr.Instance.GetPlaceDef(place);
			GComponent map = Wnd_World.Instance.contentPane.GetChild("map").asCom;
			int index = map.GetChildIndex(map.GetChildren().First(c => c.text == def.DisplayName));

			Click("Wnd_World/map/" + index);
			string shown = Shown("Wnd_World");
			Assert.Contains("name: Label \"" + def.DisplayName + "\"", shown);
			Assert.Contains("desc: Label \"" + def.Desc + "\"", shown);
			// no school yet: sending disciples out is not offered
			Assert.Contains("exp: Button grayed", shown);

			// the thanks board beside the map lists the names of its data file
			Click("Wnd_World/n91");
			string[] thanks = GFileUtil.ReadTXT("Settings/Ui/Thank1.txt", false).Split('\t');
			Assert.Equal(thanks.Length, Wnd_Bang.Instance.contentPane.GetChild("n57").asList.numItems);
			Assert.Contains("\"" + thanks[0] + "\"", Shown("Wnd_Bang"));
			Click("Wnd_Bang/frame/n5");
			Assert.False(Wnd_Bang.Instance.isShowing);

			Press(KeyCode.M);
			Assert.False(Wnd_World.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HelpWindowShowsATopicsTextAndOpensItsSubtopics()
		{
			Start();
			Press(KeyCode.F1);
			Assert.True(Wnd_Help.Instance.isShowing);
			Assert.Contains("n19: Button \"基础\"", Shown("Wnd_Help"));
			Assert.DoesNotContain("建造", Shown("Wnd_Help"));

			Click("Wnd_Help/menu/0/n19");
			Assert.Contains("Text: Label \"" + UILogicMgr.Instance.GetHelpDef("Base").Text + "\"", Shown("Wnd_Help"));
			Click("Wnd_Help/menu/0/childitem/0");
			Assert.Contains("Text: Label \"" + UILogicMgr.Instance.GetHelpDef("Build").Text + "\"", Shown("Wnd_Help"));

			Press(KeyCode.F1);
			Assert.False(Wnd_Help.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SpeedButtonsAndKeysChangeTheGameSpeed()
		{
			Start();
			GList speeds = Wnd_GameMain.Instance.UIInfo.m_gameplay;
			Assert.Equal(1, speeds.selectedIndex);
			Click("Wnd_GameMain/gameplay/fast1");
			Assert.Equal(2f, Time.timeScale);
			float t = World.Instance.TolSecond;
			Host.Frame(0.5f);
			Assert.InRange(World.Instance.TolSecond - t, 0.9f, 1.1f);

			// Space pauses and plays on at the same speed; E and Q step the speed up and down
			Press(KeyCode.Space);
			Assert.False(MainManager.Instance.Runing);
			Assert.Equal(0, speeds.selectedIndex);
			t = World.Instance.TolSecond;
			Host.Frame(0.5f);
			Assert.Equal(t, World.Instance.TolSecond);
			Press(KeyCode.Space);
			Assert.True(MainManager.Instance.Runing);
			Assert.Equal(2, speeds.selectedIndex);
			Press(KeyCode.E);
			Assert.Equal(3, speeds.selectedIndex);
			Assert.Equal(GlobleDataMgr.Instance.GetInt("MaxSpeed") + 3, Time.timeScale);
			Press(KeyCode.Q);
			Press(KeyCode.Q);
			Assert.Equal(1, speeds.selectedIndex);
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TabSelectsTheDisciplesInTurn()
		{
			Start();
			var npcs = World.Instance.map.Things.GetPlayerActiveNpcs();
			Press(KeyCode.Tab);
			Assert.Same(npcs[0], UILogicMode_Select.Instance.CurSelectThing);
			Assert.Equal(npcs[0].Name, Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_n12.text);
			Press(KeyCode.Tab);
			Assert.Same(npcs[1], UILogicMode_Select.Instance.CurSelectThing);
			Assert.Equal(npcs[1].Name, Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_n12.text);

			// Escape drops the selection first; the next one opens the system menu
			Press(KeyCode.Escape);
			Assert.Null(UILogicMode_Select.Instance.CurSelectThing);
			Assert.DoesNotContain("Popup PopupMenu", UITest.Dump());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HoveringAnItemShowsItsTipAndAClickShowsItsInfoUntilARightClick()
		{
			Start();
			Thing item = ThingMgr.Instance.GetThingList(g_emThingType.Item).First(t => t.AtG && World.Instance.map.Things.GetThingAtGrid(t.Key, g_emThingType.Npc) == null);
			int[] p = GridMgr.Inst.Key2P(item.Key);
			Host.SetMouse(new Vector3(p[0] + 0.5f, p[1] + 0.5f, 0));
			Assert.True(Game.RunUntil(() => UITest.Dump().Contains("Window Wnd_TipPopPanel ") && Shown("Wnd_TipPopPanel").Contains(item.GetName()), 30, 1f / 30f));

			Host.Click(0);
			Host.Frame();
			CloseTip();
			Assert.Same(item, UILogicMode_Select.Instance.CurSelectThing);
			Assert.True(item.IsSelected);
			UI_Panel_ThingInfo info = Wnd_GameMain.Instance.UIInfo.m_thinginfo;
			Assert.Equal("item", info.m_Mode.selectedPage);
			Assert.Equal(item.GetName(), info.m_n12.text);
			Assert.StartsWith("x" + item.Count, info.m_count.text);
			// the selection mark stands on the item
			GameObject mark = GameObject.Find("SelectObj|");
			Assert.NotNull(mark);
			Assert.Equal(item.Pos, mark.transform.position);

			Host.Click(1);
			Host.Frame();
			Assert.Null(UILogicMode_Select.Instance.CurSelectThing);
			Assert.False(item.IsSelected);
			Assert.Null(GameObject.Find("SelectObj|"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ClickingADiscipleOnTheMapSelectsHimAndAClickOnEmptyGroundClearsIt()
		{
			Start();
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[1];
			// the pointer comes to rest on the disciple (the world layer reads it each frame), then clicks
			Host.SetMouse(npc.view.transform.position);
			Host.Frame();
			Host.Click(0);
			Host.Frame();
			CloseTip();
			Assert.Same(npc, UILogicMode_Select.Instance.CurSelectThing);
			Assert.True(npc.IsSelected);
			Assert.Contains("\n  thinginfo: Component Mode=npc", Shown("Wnd_GameMain"));
			Assert.Contains("\n    n12: Text \"" + npc.Name + "\"", Shown("Wnd_GameMain"));

			// bare ground a few steps off (nothing on it nor below it, where a click also looks for a tree's foot)
			int[] p = GridMgr.Inst.Key2P(npc.Key);
			int[] g = Enumerable.Range(4, 30).Select(d => new[] { p[0] + d, p[1] }).First(q =>
				World.Instance.map.Things.GetThingsAtGrid(GridMgr.Inst.P2Key(q[0], q[1])) == null
				&& World.Instance.map.Things.GetThingsAtGrid(GridMgr.Inst.P2Key(q[0], q[1] - 1)) == null);
			Host.SetMouse(new Vector3(g[0] + 0.5f, g[1] + 0.5f, 0));
			Host.Frame();
			Host.Click(0);
			Host.Frame();
			Assert.Null(UILogicMode_Select.Instance.CurSelectThing);
			Assert.False(npc.IsSelected);
			Assert.DoesNotContain("\n  thinginfo:", Shown("Wnd_GameMain"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AMessageBesideTheMapSelectsItsNpcAndTheMessageBoxListsIt()
		{
			Start();
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[1];
			// the message a need at its worst level adds (FoodNeed.OnLevelChange)
			MessageMgr.Instance.AddMessage(46, new System.Collections.Generic.List<Thing> { npc });
			Host.Frame();
			GList side = Wnd_GameMain.Instance.UIInfo.m_msg;
			Assert.Equal(1, side.numItems);
			Assert.Contains("n6: Text \"" + npc.GetName(), Shown("Wnd_GameMain").Substring(Shown("Wnd_GameMain").IndexOf("\n  msg:")));

			Click("Wnd_GameMain/msg/0/n2/0");
			Assert.Same(npc, UILogicMode_Select.Instance.CurSelectThing);
			Assert.Equal(npc.Name, Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_n12.text);

			// the box's button slides the message box out with the message in it
			Click("Wnd_MessageBox/n5");
			string box = Shown("Wnd_MessageBox");
			Assert.Contains("n2: List items=1", box);
			Assert.Contains("n6: Text \"" + npc.GetName(), box);
			// and slides it back: the message is beside the map again (the box's state outlives the game: it is static)
			Click("Wnd_MessageBox/n5");
			Assert.Equal(1, side.numItems);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RenameInTheInfoPanelGivesTheNpcTheNameTyped()
		{
			Start();
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs().First(n => n.Name == ((GButton)Wnd_GameMain.Instance.UIInfo.m_lisNpcs.GetChildAt(0)).title);
			Click("Wnd_GameMain/lisNpcs/0");
			Click("Wnd_GameMain/thinginfo/n60");
			Assert.True(Wnd_InputNpc.Instance.isShowing);
			string shown = Shown("Wnd_InputNpc");
			Assert.Contains("\"" + npc.PropertyMgr.PrefixName + "\"", shown);
			Assert.Contains("\"" + npc.PropertyMgr.SuffixName + "\"", shown);

			Game.Type("Wnd_InputNpc/F", "");
			Assert.False(Wnd_InputNpc.Instance.contentPane.GetChild("ok").enabled);
			// a censored word is refused with a message, the name stays
			string name = npc.Name;
			Game.Type("Wnd_InputNpc/F", "反动");
			Click("Wnd_InputNpc/ok");
			Assert.Contains("文中含有敏感词汇", Shown("Wnd_Message"));
			Assert.Equal(name, npc.Name);
			Click("Wnd_Message/n27");

			Click("Wnd_GameMain/thinginfo/n60");
			Game.Type("Wnd_InputNpc/F", "李");
			Game.Type("Wnd_InputNpc/L", "逍遥");
			Click("Wnd_InputNpc/ok");
			Assert.False(Wnd_InputNpc.Instance.isShowing);
			Assert.Equal("李逍遥", npc.Name);
			Host.Frame();
			Assert.Equal("李逍遥", Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_n12.text);
			Assert.Contains(Wnd_GameMain.Instance.UIInfo.m_lisNpcs.GetChildren(), h => h.text == "李逍遥");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MiniMapMarksEveryNpcWhereItStandsAndItsButtonHidesIt()
		{
			Start();
			Host.Frame();
			UI_MiniMap mini = Wnd_GameMain.Instance.UIInfo.m_n102;
			Assert.True(mini.visible);
			UI_mini_npc[] marks = mini.GetChildren().OfType<UI_mini_npc>().ToArray();
			Assert.Equal(ThingMgr.Instance.NpcList.Count, marks.Length);
			Assert.Equal(World.Instance.map.Things.GetPlayerActiveNpcs().Count, marks.Count(m => m.m_Mode.selectedIndex == 0));
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			int size = GridMgr.Inst.Size;
			int[] p = GridMgr.Inst.Key2P(npc.Key);
			Vector2 at = new Vector2(mini.m_n102.x + p[0] * mini.m_n102.width / size, mini.m_n102.y + (size - 1 - p[1]) * mini.m_n102.height / size);
			Assert.Contains(marks, m => m.m_Mode.selectedIndex == 0 && Vector2.Distance(m.xy, at) < 0.01f);

			Click("Wnd_GameMain/n103");
			Assert.False(mini.visible);
			Click("Wnd_GameMain/n103");
			Assert.True(mini.visible);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void EquipmentPageTakesOffTheClothesClickedWhenThePlayerConfirms()
		{
			Start();
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs().First(n => n.Name == ((GButton)Wnd_GameMain.Instance.UIInfo.m_lisNpcs.GetChildAt(0)).title);
			ItemThing clothes = npc.Equip.GetEquipReal(g_emEquipType.Clothes);
			Assert.NotNull(clothes);
			Click("Wnd_GameMain/lisNpcs/0");
			Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Equpt");
			Assert.Contains("icon: Loader url=thingid://" + clothes.ID, Shown("Wnd_NpcInfo"));

			// asked first: no leaves it on
			Click("Wnd_NpcInfo/equpt/clothes");
			Assert.Contains("卸下这个装备吗？", Shown("Wnd_Message"));
			Click("Wnd_Message/n31");
			Assert.Same(clothes, npc.Equip.GetEquipReal(g_emEquipType.Clothes));

			Click("Wnd_NpcInfo/equpt/clothes");
			Click("Wnd_Message/n30");
			Host.Frame();
			Assert.Null(npc.Equip.GetEquipReal(g_emEquipType.Clothes));
			Assert.DoesNotContain("thingid://" + clothes.ID, Shown("Wnd_NpcInfo"));
			// dropped on the map
			Assert.True(clothes.AtG);
			Assert.Same(clothes, World.Instance.map.Things.GetThingAtGrid(clothes.Key, g_emThingType.Item));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BuildKeyOpensTheBuildMenuWhoseTypesSwitchTheListAndEscapeLeavesBuilding()
		{
			Start();
			Press(KeyCode.B);
			UI_GameMainList menu = Wnd_GameMain.Instance.UIInfo.m_MainList;
			Assert.Equal("ObjSelectWithType", menu.m_Mode.selectedPage);
			var types = UILogicMgr.Instance.MainMenuListDatas["Builds"];
			Assert.Equal(types.Count, menu.m_ListType.numItems);

			// the second type lists its buildings
			string type = ((GButton)menu.m_ListType.GetChildAt(1)).title;
			Click("Wnd_GameMain/MainList/ListType/1");
			Assert.Equal(types[type].Count, menu.m_List.numItems);
			string building = ThingMgr.Instance.GetDef(g_emThingType.Building, types[type][0].ObjName).ThingName;
			Assert.Equal(building, ((GButton)menu.m_List.GetChildAt(0)).title);

			// a building chosen: its stuffs are offered and the map awaits its place; Escape gives up
			Click("Wnd_GameMain/MainList/List/0");
			Assert.Equal(g_emUILogicMode.Build, UILogicMgr.Instance.Mode);
			Assert.Equal(1, menu.m_Stuff.selectedIndex);
			Assert.True(menu.m_StuffList.numItems > 0);
			Press(KeyCode.Escape);
			Assert.Equal(g_emUILogicMode.Select, UILogicMgr.Instance.Mode);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AWorldMessageShowsInTheMessageListAndAClickOnItSelectsWhomItIsAbout()
		{
			Start();
			// a disciple starves: the game's message about him (MessageMgr) is handed to the main window's list
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			npc.Needs.AddNeedValue(g_emNeedType.Food, -npc.Needs.GetNeedValue(g_emNeedType.Food));
			Host.Frame();
			GList msg = Wnd_GameMain.Instance.UIInfo.m_msg;
			Assert.Equal(1, msg.numItems);
			Assert.Contains(npc.GetName(), UITest.Dump());
			Click("Wnd_GameMain/msg/0/n2/0");
			Assert.Same(npc, UILogicMode_Select.Instance.CurSelectThing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AWeatherMessageStaysInTheMessageListWhenADiscipleItDoesNotNameDies()
		{
			Start();
			// the clock set as the sandbox bar's season choice sets it: the last days of autumn, past the first day
			World.Instance.SetDay(World.Instance.Weather.WinterStart - 3, World.Instance.DayHour, 2);
			Host.Frame();
			MessageMgr.MessageData weather = MessageMgr.Instance.m_mapLevelMsg.Single(m => m._AttributID == 5);
			GList msg = Wnd_GameMain.Instance.UIInfo.m_msg;
			Assert.Contains(msg.GetChildren(), c => ((UI_MessageComponent)c).m_n2.GetChildren().Any(i => i.data == weather));

			// a disciple starves (the message about him ties him to the messages), then his years run out
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			npc.Needs.AddNeedValue(g_emNeedType.Food, -npc.Needs.GetNeedValue(g_emNeedType.Food));
			Host.Frame();
			Assert.Contains(MessageMgr.Instance.m_mapLevelMsg, m => m._AttributID == 46 && m._ThingID.Contains(npc.ID));
			npc.PropertyMgr.AddAge(npc.MaxAge - npc.Age - 0.0001f);
			Assert.True(Game.RunClosingTalks(() => npc.IsDeath, 100));
			Host.Frame();
			Assert.False(weather._IsRemove);
			Assert.Contains(msg.GetChildren(), c => ((UI_MessageComponent)c).m_n2.GetChildren().Any(i => i.data == weather));
			Assert.Empty(Host.Exceptions);
		}
	}
}
