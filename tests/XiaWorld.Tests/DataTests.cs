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

		private static void ClickCommand(string title)
		{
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
	}
}
