using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// Jobs that run on the game's data: buffs, achievements, feng shui, animals and spirits, the care of wounds.
	public class DataTests
	{
		// The pointer moves over the cell (the world layer notes the cell under it), then clicks.
		private static void ClickMap(int key)
		{
			int[] p = GridMgr.Inst.Key2P(key);
			Host.SetMouse(new Vector3(p[0] + 0.5f, p[1] + 0.5f, 0));
			Host.Frame();
			Host.Click(0);
			Host.Frame();
		}

		private static int ItemCount(string def)
		{
			return ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.IsValid && t.def.Name == def).Sum(t => t.Count);
		}

		// Hints (the talk panel) come up as windows first open; a click anywhere reads them through.
		private static void ReadHints()
		{
			Assert.True(Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					UITest.Click("Wnd_TalkPanel/Txt");
				return !Wnd_TalkPanel.Instance.isShowing;
			}, 20));
		}

		private static void ClickCommand(string title)
		{
			ReadHints();
			GList bnts = Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_cmdbnts;
			Game.Click("Wnd_GameMain/thinginfo/cmdbnts/" + Enumerable.Range(0, bnts.numChildren).Single(i => bnts.GetChildAt(i).text == title));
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
			int meat = ItemCount("Item_Meat");
			// the player selects it on the map and clicks its 狩猎 button; a disciple hunts it down and slaughters it
			ClickMap(rabbit.Key);
			ClickCommand("狩猎");
			Assert.NotNull(rabbit.CheckCommandSingle("Hunting", false));
			Assert.True(Game.RunUntil(() => map.Things.GetPlayerActiveNpcs().Any(n => n.JobEngine.IsInJob("JobHunting")), 200));
			Assert.True(Game.RunUntil(() => ItemCount("Item_Meat") > meat, 1200));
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
			ClickMap(jingguai.Key);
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
			ClickMap(npc.Key);
			ClickCommand("叫醒");
			Assert.NotNull(npc.PropertyMgr.FindModifier("SysCallUp"));
			GList buffs = Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_buffs;
			Assert.Contains(Enumerable.Range(0, buffs.numChildren), i => buffs.GetChildAt(i).tooltips.Contains("被叫醒"));
			// it ends after its duration, and leaves the list
			Assert.True(Game.RunUntil(() => npc.PropertyMgr.FindModifier("SysCallUp") == null, 40, 10f));
			Host.Frame();
			Assert.DoesNotContain(Enumerable.Range(0, buffs.numChildren), i => buffs.GetChildAt(i).tooltips.Contains("被叫醒"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheFengShuiViewTogglesFromItsButtonOnceAFengShuiBuildingIsBuilt()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			GButton guanxing = Wnd_GameMain.Instance.UIInfo.m_guanxing;
			GObject legend = Wnd_GameMain.Instance.UIInfo.m_ElementShow;
			Assert.False(guanxing.visible);
			Assert.False(legend.visible);
			BuildingThing fengshui = ThingMgr.Instance.AddBuildingThing(map.GetWalkableAround(map.Things.GetPlayerActiveNpcs()[0].Key + 8, 2), "FengShui", map);
			fengshui.BuildFinish(false);
			Assert.True(Game.RunUntil(() => guanxing.visible, 20));
			ReadHints();
			// the player opens the view from its button: the element legend shows; a second click closes it
			Game.Click("Wnd_GameMain/guanxing");
			Assert.True(Wnd_GameMain.Instance.openFengshui);
			Assert.True(legend.visible);
			Game.Click("Wnd_GameMain/guanxing");
			Assert.False(Wnd_GameMain.Instance.openFengshui);
			Assert.False(legend.visible);
			Assert.Empty(Host.Exceptions);
		}
	}
}
