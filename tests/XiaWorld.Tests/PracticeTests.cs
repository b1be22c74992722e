using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	public class PracticeTests
	{
		[Fact]
		public void WorkerTakenAsDiscipleInThePracticeTabPractisesHisGong()
		{
			Game.NewGame();
			// a worker has no gong: in the hours planned for practice his base practice builds his foundation, and until it
			// is full he cannot become a disciple
			Npc worker = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			NpcPractice wp = worker.PropertyMgr.Practice;
			// The current hour and the next are planned for practice.
			PlanHours((int)World.Instance.DayHour, 2, g_emTimePlanning.Practice);
			Assert.True(Game.RunClosingTalks(() => worker.JobEngine.CurJob is JobBasePractice && wp.ZhuJiValue > 0, 200));
			Assert.Null(wp.Gong);
			Assert.False(wp.IsZhuJi);
			Game.ClickClosingTips("Wnd_GameMain/lisNpcs/0");
			Game.ClickClosingTips("Wnd_GameMain/thinginfo/NpcInfoBnts/Parctice");
			// The practice panel of a worker without a gong is checked before he is made a
			// disciple.
			Assert.False(Wnd_NpcInfo.Instance.UIInfo.m_Practice.m_n149.visible);
			Game.Click("Wnd_NpcInfo/frame/n5");
			Npc npc = Game.MakeDisciple(0);
			NpcPractice p = npc.PropertyMgr.Practice;
			Assert.Equal(SchoolMgr.Instance.GongList[0], p.Gong.Name);
			Assert.Equal(p.Gong.Stages[0], p.CurStage);
			Assert.Equal(1, SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple));
			// in his free hours he sits down to practise and his practice grows
			Assert.True(Game.RunClosingTalks(() => p.StageValue > 20, 600));
			Assert.IsType<JobBasePractice>(npc.JobEngine.CurJob);
			Assert.Equal(g_emPracticeBehaviourKind.Practice, p.BehaviourKind);
			Assert.False(p.TouchNeck);
			// the workers beside him sit in base practice but have no gong to practise
			foreach (Npc w in World.Instance.map.Things.GetPlayerActiveNpcs().Where(n => n != npc && n.Rank == g_emNpcRank.Worker))
			{
				Assert.Null(w.PropertyMgr.Practice.Gong);
				Assert.Equal(0, w.PropertyMgr.Practice.StageValue);
			}
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BottleneckStopsPracticeAndIsBrokenWhenItsCountdownEndsThenTheStageRises()
		{
			Game.NewGame();
			Npc npc = Game.MakeDisciple(0);
			NpcPractice p = npc.PropertyMgr.Practice;
			float lingmax = npc.GetProperty("NpcLingMaxValue"), maxage = npc.MaxAge;
			GongStageNeck neck = p.CurStage.Necks[0];
			// Adding a whole stage's value stops at the neck. With Location 0.5 and Value 100,
			// StageValue holds at 50.
			p.AddPractice(p.CurStage.Value);
			Assert.True(p.TouchNeck);
			Assert.Equal(neck.Location * p.CurStage.Value, p.StageValue);
			// More practice at the neck is lost and does not add up.
			p.AddPractice(50);
			Assert.Equal(neck.Location * p.CurStage.Value, p.StageValue);
			// the countdown runs out, he goes to break it (JobBrokenNeck) in a calm mind (a sure success) and gets the neck's rewards
			Assert.True(Game.RunClosingTalks(() => p.GetNeckCountdown() < 3, (int)(neck.NeckCountdown * 2) + 20));
			// A full mind state makes the roll a sure success, as the next line asserts.
			npc.Needs.AddNeedValue(g_emNeedType.MindState, 100);
			Assert.Equal(1f, p.GetBrokenRate(1, npc.Key));
			Assert.True(Game.RunClosingTalks(() => npc.JobEngine.CurJob is JobBrokenNeck, 20));
			Assert.True(Game.RunClosingTalks(() => !p.TouchNeck, 200));
			Assert.Equal(0, p.NeckTryCount);
			Assert.Equal(lingmax + neck.AddLingMax, npc.GetProperty("NpcLingMaxValue"));
			Assert.Equal(maxage + neck.AddMaxAge, npc.MaxAge);
			// past the neck his practice fills the stage and he rises to the next
			p.AddPractice(p.CurStage.Value);
			Assert.Equal(p.Gong.Stages[1], p.CurStage);
			Assert.Equal(0, p.StageValue);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FailedBreakthroughCostsATryAndKeepsHimAtTheNeck()
		{
			Game.NewGame();
			Npc npc = Game.MakeDisciple(0);
			NpcPractice p = npc.PropertyMgr.Practice;
			p.AddPractice(p.CurStage.Value);
			float atneck = p.StageValue;
			// the roll of TryBrokenNeck went against him
			p.BrokenNeckFailed();
			Assert.Equal(1, p.NeckTryCount);
			Assert.True(p.TouchNeck);
			Assert.Equal(atneck, p.StageValue);
			Assert.Equal(p.Gong.Stages[0], p.CurStage);
			Assert.Contains(npc.PropertyMgr.MoodData.MoodList.Values, l => l.Any(m => m.def.Name == "BottleNeck2"));
			// he tries again when he can: a sure second try breaks it
			npc.Needs.AddNeedValue(g_emNeedType.MindState, 100);
			Assert.True(p.TryBrokenNeck(1));
			Assert.False(p.TouchNeck);
			Assert.Equal(0, p.NeckTryCount);
			Assert.Empty(Host.Exceptions);
		}

		// The works window's time plan, as the player sets it: the label of each hour, a kind from the popup, the window closed.
		private static void PlanHours(int hour, int count, g_emTimePlanning plan)
		{
			Game.ClickClosingTips("Wnd_GameMain/MainMenu/Works");
			for (int h = hour; h < hour + count; h++)
			{
				// Label index is the hour minus one, wrapping: hour 5 is label 4, and hour 0 or 24
				// is label 23.
				Game.Click("Wnd_NpcWork/n24/n25/" + ((h + 23) % 24));
				// The popup's items follow g_emTimePlanning's order.
				Game.Click("pop_selectTimePlan/n27/" + (int)plan);
			}
			Game.Click("Wnd_NpcWork/frame/n5");
		}

		[Fact]
		public void TimePlanDecidesWhenTheDisciplePractises()
		{
			Game.NewGame();
			Npc npc = Game.MakeDisciple(0);
			NpcPractice p = npc.PropertyMgr.Practice;
			Assert.True(Game.RunClosingTalks(() => npc.JobEngine.CurJob is JobBasePractice, 200));
			int hour = (int)World.Instance.DayHour;
			PlanHours(hour, 2, g_emTimePlanning.Sleep);
			Assert.Equal(g_emTimePlanning.Sleep, SchoolMgr.Instance.TimePlanning[hour]);
			Assert.True(Game.RunClosingTalks(() => !(npc.JobEngine.CurJob is JobBasePractice), 20));
			float sv = p.StageValue;
			// The predicate is always false, so this is a fixed wait of 60.
			Game.RunClosingTalks(() => false, 60);
			Assert.Equal(sv, p.StageValue);
			Assert.False(npc.JobEngine.CurJob is JobBasePractice);
			// planned for practice, he sits down again
			PlanHours((int)World.Instance.DayHour, 2, g_emTimePlanning.Practice);
			Assert.True(Game.RunClosingTalks(() => p.StageValue > sv + 5, 200));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void InsightLearnsANodeOfTheGongTreeAndASkillInTheSkillTreeWindow()
		{
			Game.NewGame();
			Npc npc = Game.MakeDisciple(0);
			NpcPractice p = npc.PropertyMgr.Practice;
			NpcSkillTreeDef node = PracticeMgr.Instance.SkillTree.GetDef(PracticeMgr.Instance.SkillTree.GetGongTree(p.Gong.Name)[0]);
			float need = p.GetTreeExpNeed(node);
			// Three times the need covers the node and a later skill level, leaving need * 2 after
			// the node.
			p.AddTreeExp(need * 3, true);
			Game.ClickClosingTips("Wnd_GameMain/lisNpcs/0");
			Game.Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Parctice");
			Game.ClickClosingTips("Wnd_NpcInfo/Practice/n249");
			Game.Click("Wnd_SkillTree/tree/0/n144/" + node.Index);
			Game.ClickClosingTips("Wnd_Message/n30");
			Assert.Contains(node.Name, p.LearnedTree);
			// The exp is compared with a precision of 0 decimal places.
			Assert.Equal(need * 2, p.TreeExp, 0);
			Assert.Equal(EsotericaMgr.Instance.GetSysEsoterica(node.Esoteriac).Difficulty, p.GetDaoHang());
			Assert.Equal(0, p.CheckTreeUnitCanLearn(node.Name));
			Assert.Contains("State=2", UITest.Dump().Split('\n').First(l => l.Contains(node.DisplayName)));
			// the rest of the insight raises a work skill by one level
			int fabao = npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Fabao);
			// These preconditions are required because the expected +1 level depends on them.
			Assert.True(fabao < 5 && npc.PropertyMgr.SkillData.GetSkillLove(g_emNpcSkillType.Fabao) == 0);
			float skillneed = p.GetTreeExpNeed(1);
			Game.Click("Wnd_SkillTree/workskill/0");
			Game.Click("Wnd_Message/n30");
			Assert.Equal(fabao + 1, npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Fabao));
			Assert.Equal(need * 2 - skillneed, p.TreeExp, 0);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MasterTeachesADiscipleTheEsotericaOfHisGongTree()
		{
			Game.NewGame();
			Npc master = Game.MakeDisciple(0);
			Npc him = Game.MakeDisciple(1);
			NpcSkillTreeDef node = PracticeMgr.Instance.SkillTree.GetDef(PracticeMgr.Instance.SkillTree.GetGongTree(master.PropertyMgr.Practice.Gong.Name)[0]);
			Game.LearnFirstNode(0);
			NpcPractice p = him.PropertyMgr.Practice;
			float half = p.GetTreeExpNeed(node) * 0.5f;
			// the teach command as the master's individual command puts it: not taken up while the pupil lacks half the insight
			master.AddCommand("TeachHim", him.ID, node.Esoteriac);
			// The command is not taken up until the pupil has half the node's insight.
			Assert.Null(CommandMgr.Instance.FindCommandAtThing("TeachHim", master, master));
			p.AddTreeExp(half, true);
			Assert.NotNull(CommandMgr.Instance.FindCommandAtThing("TeachHim", master, master));
			// then he walks to him, teaches, and the pupil learns it for half the insight
			Assert.True(Game.RunClosingTalks(() => master.JobEngine.CurJob is JobTeachHim, 900));
			Assert.True(Game.RunClosingTalks(() => p.LearnedTree.Contains(node.Name), 400));
			Assert.True(p.TreeExp < half);
			Assert.False(p.CanBeTeach(node.Esoteriac));
			Assert.Null(master.CheckCommandSingle("TeachHim"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
