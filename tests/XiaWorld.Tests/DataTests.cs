using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;
using Xunit;

namespace XiaWorld.Tests
{
	// Jobs that run on the game's data: buffs, achievements, feng shui, animals and spirits.
	public class DataTests
	{
		// Hints (the talk panel) come up as windows first open, and stories as things happen; the player reads them through.
		private static void ReadHints()
		{
			Assert.True(Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					UITest.Click("Wnd_TalkPanel/Txt");
				if (GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect))
					UITest.Click("Wnd_StorySelect/selection/0");
				return !Wnd_TalkPanel.Instance.isShowing && !GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect);
			}, 20));
		}

		[Fact]
		public void AnAnimalOfTheMapIsHuntedAndSlaughteredIntoMeat()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			// the biome puts rabbits on the map as it is made; their own needs run
			Npc rabbit = ThingMgr.Instance.NpcList.First(n => n.Race.Name == "Rabbit");
			Assert.NotNull(rabbit.Needs.GetNeed(g_emNeedType.Food));
			rabbit.SetPostion(map.GetWalkableAround(map.Things.GetPlayerActiveNpcs()[0].Key + 10, 3));
			int meat = Game.ItemCount("Item_Meat");
			// the player selects it on the map and clicks its 狩猎 button; a disciple hunts it down and slaughters it
			Game.ClickMap(rabbit.Key);
			ReadHints();
			Game.ClickCommand("狩猎");
			Assert.NotNull(rabbit.CheckCommandSingle("Hunting", false));
			Assert.True(Game.RunUntil(() => map.Things.GetPlayerActiveNpcs().Any(n => n.JobEngine.IsInJob("JobHunting")), 200));
			Assert.True(Game.RunUntil(() => Game.ItemCount("Item_Meat") > meat, 1200));
			Assert.True(rabbit.IsDeath);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ASpiritFollowsItsDemonLeaderWhoPatrols()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			int key = map.Things.GetPlayerActiveNpcs()[0].Key;
			Npc zhuyao = ThingMgr.Instance.AddNpc("Zhuyao", map.GetWalkableAround(key + 10, 3), map, Fight.g_emFightCamp.None);
			zhuyao.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NYFOLLOW, 1);
			Npc jingguai = ThingMgr.Instance.AddNpc("Jingguai", map.GetWalkableAround(key - 10, 3), map, Fight.g_emFightCamp.None);
			Assert.True(Game.RunUntil(() => zhuyao.JobEngine.IsInJob("JobFreePatrol") && jingguai.JobEngine.IsInJob("JobFreeFollow"), 20));
			// the player selects the spirit on the map: its panel says it follows, and it comes to the demon's side
			Game.ClickMap(jingguai.Key);
			Assert.Contains("count: Text \"跟随\"", UITest.Dump());
			Assert.True(Game.RunUntil(() => GridMgr.Inst.sqrDistance(zhuyao.Key, jingguai.Key) <= 9, 100));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADiscipleWokenUpShowsTheBuffInHisPanelUntilItEnds()
		{
			Game.NewGame();
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			npc.Needs.AddNeedValue(g_emNeedType.Rest, -npc.Needs.GetNeedValue(g_emNeedType.Rest));
			Assert.True(Game.RunUntil(() => npc.IsSleeping, 40));
			// the player selects the sleeper and clicks 叫醒: the buff shows in his panel
			Game.ClickMap(npc.Key);
			ReadHints();
			Game.ClickCommand("叫醒");
			Assert.NotNull(npc.PropertyMgr.FindModifier("SysCallUp"));
			GList buffs = Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_buffs;
			Assert.Contains(Enumerable.Range(0, buffs.numChildren), i => buffs.GetChildAt(i).tooltips.Contains("被叫醒"));
			// it ends after its duration, and leaves the list
			Assert.True(Game.RunUntil(() => npc.PropertyMgr.FindModifier("SysCallUp") == null, 40, 10f));
			Host.Frame();
			Assert.DoesNotContain(Enumerable.Range(0, buffs.numChildren), i => buffs.GetChildAt(i).tooltips.Contains("被叫醒"));
			Assert.Empty(Host.Exceptions);
		}

		// The pointer rests on the cell (the world layer notes the cell under it, the main window reads it the next frame).
		private static void PointAt(int key)
		{
			int[] p = GridMgr.Inst.Key2P(key);
			Host.SetMouse(new Vector3(p[0] + 0.5f, p[1] + 0.5f, 0));
			Host.Frame();
			Host.Frame();
		}

		[Fact]
		public void TheFengShuiViewTogglesFromItsButtonAndShowsTheElementsOfTheGroundUnderThePointer()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			GButton guanxing = Wnd_GameMain.Instance.UIInfo.m_guanxing;
			UI_fengshuiView legend = Wnd_GameMain.Instance.UIInfo.m_ElementShow;
			Assert.False(guanxing.visible);
			Assert.False(legend.visible);
			int key = map.Things.GetPlayerActiveNpcs()[0].Key;
			BuildingThing fengshui = ThingMgr.Instance.AddBuildingThing(map.GetWalkableAround(key + 8, 2), "FengShui", map);
			fengshui.BuildFinish(false);
			Assert.True(Game.RunUntil(() => guanxing.visible, 20));
			ReadHints();
			// the player opens the view from its button: the element legend shows; a second click closes it
			Game.Click("Wnd_GameMain/guanxing");
			Assert.True(Wnd_GameMain.Instance.openFengshui);
			Assert.True(legend.visible);
			// the legend's bars (E0 金 .. E4 土) are the elements of the ground under the pointer: earth on the soil by the
			// worker, water on the nearest pool
			Func<int, double> bar = i => legend.GetChild("E" + i).asProgress.value;
			PointAt(key);
			Assert.Equal(new double[] { 0, 0, 0, 0, 100 }, Enumerable.Range(0, 5).Select(bar));
			PointAt(Enumerable.Range(0, GridMgr.Inst.Size * GridMgr.Inst.Size).Where(k => map.Terrain.GetTerrain(k).Name == "Water").OrderBy(k => GridMgr.Inst.sqrDistance(k, key)).First());
			Assert.Equal(new double[] { 0, 0, 100, 0, 0 }, Enumerable.Range(0, 5).Select(bar));
			Game.Click("Wnd_GameMain/guanxing");
			Assert.False(Wnd_GameMain.Instance.openFengshui);
			Assert.False(legend.visible);
			Assert.Empty(Host.Exceptions);
		}

		// A stove of stone has the element of earth, and its feng shui is the earth of the ground it stands on: 1 on soil (吉),
		// 0.5 on sand (小吉). At 小吉 cooking succeeds nine times in ten (0.8 and 0.1): a spoilt dish burns at the stove.
		[Fact]
		public void AStoveHasTheFengShuiOfItsGroundAndOnSandASpoiltDishSetsItAlight()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc npc = Game.Workers()[0];
			// a 风水罗盘 stands (the build mode tells feng shui only then), and stone for two stoves lies by the worker
			ThingMgr.Instance.AddBuildingThing(map.GetWalkableAround(npc.Key + 8, 2), "FengShui", map).BuildFinish(false);
			map.DropItems("Item_Rock", null, 30, npc.Key);
			Assert.True(Game.RunUntil(() => World.Instance.Fengshui, 20));
			ReadHints();
			// the nearest sand with sand below it (where the cook stands) lies in the dark: the player has a worker explore it
			Func<int, bool> free = k => map.Terrain.GetTerrain(k).Name == "Sand" && map.CheckGridWalkAble(k) && map.Things.GetThingsAtGrid(k) == null;
			int sand = Enumerable.Range(0, GridMgr.Inst.Size * GridMgr.Inst.Size).Where(k => free(k) && free(GridMgr.Inst.GetGrid(k, g_emGridDir.Down, false)) && map.CheckPath(npc, k) != 0)
				.OrderBy(k => GridMgr.Inst.sqrDistance(k, npc.Key)).First();
			Game.ChooseCommand("Explore");
			Game.ClickMap(sand);
			Assert.True(Game.RunClosingTalks(() => !map.IsInDark(sand) && !map.IsInDark(GridMgr.Inst.GetGrid(sand, g_emGridDir.Down, false)), 600));
			Host.Click(1);
			Host.Frame();
			// the stove (the build menu's third list), in stone: the head message tells the feng shui of the cell under the
			// pointer, and a click plans it there, on soil by the worker and on the sand
			int soil = Game.FreeCellNear(npc, 3, 0);
			Game.ChooseBuilding("Building_Stove");
			PointAt(soil);
			Assert.Equal("风水:吉", Wnd_GameMain.Instance.UIInfo.m_HeadMsg.title);
			Game.ClickMap(soil);
			PointAt(sand);
			Assert.Equal("风水:小吉", Wnd_GameMain.Instance.UIInfo.m_HeadMsg.title);
			Game.ClickMap(sand);
			Host.Frame(0.1f);
			Host.Click(1);
			Host.Frame();
			BuildingThing onSoil = (BuildingThing)map.Things.GetThingAtGrid(soil, g_emThingType.Building);
			BuildingThing onSand = (BuildingThing)map.Things.GetThingAtGrid(sand, g_emThingType.Building);
			// built, each reckons its feng shui where it stands
			Assert.True(Game.RunClosingTalks(() => onSoil.BuildingState == g_emBuildingState.Working && onSand.BuildingState == g_emBuildingState.Working && onSand.FengShuiValue < 1, 1200));
			Assert.Equal(1f, onSoil.FengShuiValue);
			Assert.Equal(g_emFengshuiRank.VeryGood, onSoil.FengShui);
			Assert.Equal(0.5f, onSand.FengShuiValue);
			Assert.Equal(g_emFengshuiRank.Good, onSand.FengShui);
			// the player orders twenty dishes at the stove on sand (once the explorer has walked off it, and the opening's rain,
			// which puts fires out, is over) until one fails: the spoilt meal lies by the stove and the stove burns
			Assert.True(Game.RunClosingTalks(() => Game.NoOneBy(sand) && World.Instance.Weather.CurWeather != g_emWeatherKind.Rain, 3000));
			Game.ClickMap(sand);
			Assert.Same(onSand, UILogicMode_Select.Instance.CurSelectThing);
			Game.ClickCommand("生产");
			for (int i = 0; i < 20; i++)
				Game.Click("Wnd_BuildingProduce/SelectList/0");
			Game.CloseHelp();
			Assert.True(Game.RunClosingTalks(() => Game.ItemCount("Item_HorribleMeal") > 0, 3000));
			Assert.True(map.Spread.GetSpreadPower(sand, g_emSpreadKind.Fire) > 0);
			// the 灭火 order dragged over the stove
			Game.ChooseCommand("OutFire");
			int[] p = GridMgr.Inst.Key2P(sand);
			Program.DragMap(new Vector3(p[0] - 0.5f, p[1] - 0.5f, 0), new Vector3(p[0] + 1.5f, p[1] + 1.5f, 0));
			Assert.NotNull(map.Things.GetThingAtGrid(sand, g_emThingType.CMD).CheckCommandSingle("OutFire", true));
			// someone comes (a disciple puts it out by magic, a worker with water) before it would die down by itself
			Assert.True(Game.RunClosingTalks(() => ThingMgr.Instance.NpcList.Any(n => n.JobEngine.CurJob is JobOutFire), 20));
			JobBase job = ThingMgr.Instance.NpcList.First(n => n.JobEngine.CurJob is JobOutFire).JobEngine.CurJob;
			Assert.True(Game.RunClosingTalks(() => job.IsFinished, 200));
			Assert.True(job.Did);
			Assert.Equal(0, map.Spread.GetSpreadPower(sand, g_emSpreadKind.Fire));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADiscipleTakenAndEarthEatenInAHardCoreGameUnlockAchievementsNamedInTheirWindow()
		{
			Game.NewGame(mode: g_emGameMode.HardCore);
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			npc.PropertyMgr.Practice.AddZhuJi(25000);
			Assert.False(GameWatch.Instance.Achievement.IsUnLockAchievement(2000));
			// the player takes the worker into the inner sect with the sect's gong (the practice tab, "become disciple")
			Game.Click("Wnd_GameMain/lisNpcs/0");
			ReadHints();
			Game.Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Parctice");
			ReadHints();
			Game.Click("Wnd_NpcInfo/Practice/n149");
			Game.Click("Wnd_SelectGongs2/list/0/n0");
			Game.Click("Wnd_SelectGongs2/list/0/n39");
			Game.Click("Wnd_Message/n30");
			// it unlocks 初入仙途, shown at once
			Assert.True(Game.RunUntil(() => GRoot.inst.GetChildren().Any(w => w is Wnd_AchievementShow), 400));
			Window shown = GRoot.inst.GetChildren().OfType<Wnd_AchievementShow>().Single();
			Assert.Equal("初入仙途", shown.contentPane.GetChild("title").text);
			Assert.True(GameWatch.Instance.Achievement.IsUnLockAchievement(2008));
			ReadHints();
			// a worker starving with no rice left eats earth (ToilEatItem unlocks 2021)
			foreach (Thing t in ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.def.Name == "Item_Rice").ToList())
				t.Destroy();
			Npc hungry = Game.Workers()[1];
			hungry.Needs.AddNeedValue(g_emNeedType.Food, -hungry.Needs.GetNeedValue(g_emNeedType.Food));
			Assert.True(Game.RunClosingTalks(() => GameWatch.Instance.Achievement.IsUnLockAchievement(2021), 200));
			ReadHints();
			// the system menu's 数据与成就 counts both and lists them first: 初入仙途, then the deed of 2021 under its name
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/数据与成就");
			string dump = UITest.Dump();
			Assert.Contains("成就 (2/27)", dump);
			Assert.Contains("[1]: Button \"观音土\"", dump);
			Assert.Empty(Host.Exceptions);
		}
	}
}
