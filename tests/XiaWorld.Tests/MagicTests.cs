using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	public class MagicTests
	{
		// The disciple's head in the list, then the magic's button in his panel: the game waits for a target.
		private static void ChooseMagic(int index, string magic)
		{
			// A talk still showing is closed first so it does not take the clicks.
			Assert.True(Game.RunClosingTalks(() => !Wnd_TalkPanel.Instance.isShowing, 10));
			Game.ClickClosingTips("Wnd_GameMain/lisNpcs/" + index);
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[index];
			// Buttons follow the order of his Magics list. A magic he lacks gives -1, and the
			// click fails.
			Game.Click("Wnd_GameMain/thinginfo/magicbnts/" + npc.PropertyMgr.Practice.Magics.IndexOf(magic));
			Assert.Equal(g_emUILogicMode.MagicCommand, UILogicMgr.Instance.Mode);
		}

		// A disciple made as the player makes one, who learnt the first node of his gong's tree (it teaches its magics) and drew
		// ling with one of them from the ground where a ling stone lies.
		private static Npc Caster(int index)
		{
			Npc npc = Game.MakeDisciple(index);
			Game.LearnFirstNode(index);
			// The stone lies on a free cell 2 or more to his right.
			ItemThing stone = ThingMgr.Instance.AddItemThing(Game.FreeCellNear(npc, 2, 0), "Item_LingStone", World.Instance.map, 1);
			Game.ClickClosingTips("Wnd_GameMain/lisNpcs/" + index);
			Game.Click("Wnd_GameMain/thinginfo/magicbnts/" + npc.PropertyMgr.Practice.Magics.IndexOf("Magic_AbsorbLing"));
			Game.ClickMap(stone.Key);
			// Both together: at least 30 ling, and the absorb command gone, so the absorbing is
			// finished, not merely begun.
			Assert.True(Game.RunClosingTalks(() => npc.LingV >= 30 && npc.CheckCommandSingle("AbsorbLing") == null, 300), "ling " + npc.LingV);
			return npc;
		}

		[Fact]
		public void AWorkerWhoseBasePracticeFillsHisFoundationIsPromotedFromThePracticeTab()
		{
			Game.NewGame();
			Npc worker = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			NpcPractice p = worker.PropertyMgr.Practice;
			// weeks of practice hours have left his foundation short of full
			p.AddZhuJi(24000);
			Game.ClickClosingTips("Wnd_GameMain/lisNpcs/0");
			Game.ClickClosingTips("Wnd_GameMain/thinginfo/NpcInfoBnts/Parctice");
			// The "become disciple" button stays hidden while the foundation is short.
			Assert.False(Wnd_NpcInfo.Instance.UIInfo.m_Practice.m_n149.visible);
			Game.Click("Wnd_NpcInfo/frame/n5");
			// the works window plans the coming hours for practice: he sits and his potential fills the rest, a second at a time
			Game.ClickClosingTips("Wnd_GameMain/MainMenu/Works");
			for (int h = (int)World.Instance.DayHour; h < (int)World.Instance.DayHour + 10; h++)
			{
				// Hour h is row (h+23)%24, that is h-1 wrapped past midnight: hour 5 is row 4,
				// hour 0 is row 23.
				Game.Click("Wnd_NpcWork/n24/n25/" + ((h + 23) % 24));
				Game.Click("pop_selectTimePlan/n27/" + (int)g_emTimePlanning.Practice);
			}
			Game.Click("Wnd_NpcWork/frame/n5");
			Assert.True(Game.RunClosingTalks(() => worker.JobEngine.CurJob is JobBasePractice, 100));
			float zhuji = p.ZhuJiValue, t = World.Instance.TolSecond;
			// 200 frames of 2 s allow up to 400 game seconds.
			Assert.True(Game.RunClosingTalks(() => p.IsZhuJi, 200, 2f), "foundation " + p.ZhuJiValue);
			// At most 1.5 times the missing foundation over his potential. For example, 1000
			// missing at potential 10 allows 150 s.
			Assert.True(World.Instance.TolSecond - t <= 1.5f * (25000 - zhuji) / p.Potential);
			// he sat in practice today: the night keeps his foundation (NpcEvent takes some from a worker who did not)
			int day = World.Instance.DayCount;
			// 300 frames of 2 s, up to 600 game seconds, to cross into the next day.
			Assert.True(Game.RunClosingTalks(() => World.Instance.DayCount > day, 300, 2f));
			Assert.True(p.IsZhuJi);
			Game.ClickClosingTips("Wnd_GameMain/lisNpcs/0");
			Game.ClickClosingTips("Wnd_GameMain/thinginfo/NpcInfoBnts/Parctice");
			Assert.Contains("n125: Text \"25000/25000\"", UITest.Dump());
			Game.Click("Wnd_NpcInfo/Practice/n149");
			Game.Click("Wnd_SelectGongs2/list/0/n0");
			Game.Click("Wnd_SelectGongs2/list/0/n39");
			Game.Click("Wnd_Message/n30");
			Assert.True(Game.RunClosingTalks(() => worker.Rank == g_emNpcRank.Disciple, 400));
			Assert.NotNull(p.Gong);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADisciplePractisingTakesUpAtOnceHisLingGivenToAFellowButNotToAWorkerWhoHoldsNoneAndStoneGatheredAfter()
		{
			Game.NewGame();
			Npc caster = Caster(0);
			Npc him = Game.MakeDisciple(1);
			Npc worker = World.Instance.map.Things.GetPlayerActiveNpcs().First(n => n.Rank == g_emNpcRank.Worker);
			// Taken before the practice, to measure what the magic moves.
			float ling = caster.LingV, hisling = him.LingV;
			int ground = Game.FreeCellNear(caster, 3, 0);
			// He must be practising first, so the test covers the magic breaking into practice.
			Assert.True(Game.RunClosingTalks(() => caster.JobEngine.CurJob is JobBasePractice, 600, 2f));
			ChooseMagic(0, "Magic_GiveLing");
			Assert.Contains("渡灵术", UITest.Dump());
			// A worker holds no ling: he is refused, the mode stays, and no command is given.
			Game.ClickMap(worker.view.transform.position);
			Assert.Contains("HeadMsg: Label \"<font color=#FF0000>选择一名灵气未满的人", UITest.Dump());
			Assert.Equal(g_emUILogicMode.MagicCommand, UILogicMgr.Instance.Mode);
			Assert.Null(caster.CheckCommandSingle("MagicNormal"));
			Game.ClickMap(him.view.transform.position);
			Assert.Equal(g_emUILogicMode.Select, UILogicMgr.Instance.Mode);
			Assert.NotNull(caster.CheckCommandSingle("MagicNormal"));
			// a second magic ordered on empty ground keeps the first
			ChooseMagic(0, "Magic_GatherStone");
			Game.ClickMap(ground);
			string dump = UITest.Dump();
			Assert.Contains("\"取消渡灵术\"", dump);
			Assert.Contains("\"取消聚石术\"", dump);
			// he leaves his practice for them within seconds, and does both
			Assert.True(Game.RunClosingTalks(() => caster.JobEngine.CurJob is JobMagicNormal, 20));
			Assert.True(Game.RunClosingTalks(() => him.LingV >= hisling + 30 && World.Instance.map.Things.GetThingAtGrid(ground, g_emThingType.Item) != null, 400), "ling " + him.LingV);
			// The caster pays at least 40, while his fellow gains at least 30.
			Assert.True(caster.LingV <= ling - 40);
			Assert.Null(caster.CheckCommandSingle("MagicNormal"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADiscipleGathersStoneOnEmptyGroundChosenOnTheMapButNotWhereAnItemLies()
		{
			Game.NewGame();
			Npc caster = Caster(0);
			Map map = World.Instance.map;
			int[] p = GridMgr.Inst.Key2P(caster.Key);
			// Offsets 3 to 32 to his right on his row; First throws when none is empty and
			// walkable.
			int[] g = Enumerable.Range(3, 30).Select(d => new[] { p[0] + d, p[1] }).First(q =>
				map.Things.GetThingsAtGrid(GridMgr.Inst.P2Key(q[0], q[1])) == null && map.CheckGridWalkAble(GridMgr.Inst.P2Key(q[0], q[1])));
			int ground = GridMgr.Inst.P2Key(g[0], g[1]);
			// The wood lies on the cell next to the ground, one row off.
			ItemThing wood = ThingMgr.Instance.AddItemThing(GridMgr.Inst.P2Key(g[0], g[1] + 1), "Item_Wood", map, 1);
			ChooseMagic(0, "Magic_GatherStone");
			// Pos is the cell's corner; the +0.5 aims at its middle.
			Game.ClickMap(wood.Pos + new Vector3(0.5f, 0.5f, 0));
			Assert.Contains("HeadMsg: Label \"<font color=#FF0000>选择一块空地", UITest.Dump());
			Assert.Equal(g_emUILogicMode.MagicCommand, UILogicMgr.Instance.Mode);
			Game.ClickMap(new Vector3(g[0] + 0.5f, g[1] + 0.5f, 0));
			Assert.Equal(g_emUILogicMode.Select, UILogicMgr.Instance.Mode);
			// he takes up the command when his present job ends
			Assert.True(Game.RunClosingTalks(() => caster.JobEngine.CurJob is JobMagicNormal, 250, 2f));
			Assert.True(Game.RunClosingTalks(() => map.Things.GetThingAtGrid(ground, g_emThingType.Item) != null, 400));
			ItemThing stone = (ItemThing)map.Things.GetThingAtGrid(ground, g_emThingType.Item);
			Assert.Equal("Item_Rock", stone.def.Name);
			// One casting gathers a stack of 10 rock.
			Assert.Equal(10, stone.Count);
			// The wood under the refused click is untouched.
			Assert.Equal(1, wood.Count);
			Assert.Empty(Host.Exceptions);
		}
	}
}
