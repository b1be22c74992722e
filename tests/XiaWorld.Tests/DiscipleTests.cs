using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	public class DiscipleTests
	{
		// A worker taken into the inner sect as setup, with the sect's gong (the promotion through the UI is PracticeTests').
		private static Npc Disciple(int index)
		{
			Npc npc = World.Instance.map.Things.GetPlayerActiveNpcs()[index];
			npc.PropertyMgr.Practice.Up2Disciple(SchoolMgr.Instance.GongList[0]);
			Assert.True(Game.RunClosingTalks(() => !Wnd_TalkPanel.Instance.isShowing && !GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect), 20));
			return npc;
		}

		// A click, with the tip talks before and after it closed at once.
		private static void Click(string path)
		{
			Assert.True(Game.RunClosingTalks(() => !Wnd_TalkPanel.Instance.isShowing, 10));
			Game.Click(path);
			Assert.True(Game.RunClosingTalks(() => !Wnd_TalkPanel.Instance.isShowing, 10));
		}

		// The line of the screen (UITest.Dump) that shows the named child of a window.
		private static string Shown(string window, string child)
		{
			var lines = UITest.Dump().Split('\n').SkipWhile(l => !l.StartsWith("Window " + window + " ")).Skip(1).TakeWhile(l => !l.StartsWith("Window "));
			return lines.First(l => l.TrimStart().StartsWith(child + ":"));
		}

		// Setup: the disciple's practice brought up to the stage of that index and past its neck (each neck raises his ling's
		// limit), his ling full.
		private static void Rise(Npc npc, int stage)
		{
			NpcPractice p = npc.PropertyMgr.Practice;
			while (true)
			{
				p.AddPractice(p.CurStage.Value);
				npc.Needs.AddNeedValue(g_emNeedType.MindState, 100);
				Assert.True(p.TryBrokenNeck(1));
				Game.Click("Wnd_Message/n27");
				if (p.Gong.Stages.IndexOf(p.CurStage) >= stage)
					break;
				p.AddPractice(p.CurStage.Value);
			}
			npc.AddLing(npc.MaxLing);
		}

		// The disciple's practice tab: his head in the list, the NPC panel's practice button.
		private static void OpenPractice(int index)
		{
			Click("Wnd_GameMain/lisNpcs/" + index);
			Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Parctice");
		}

		[Fact]
		public void SectIsFoundedOnceItHasAnInnerDisciple()
		{
			Game.NewGame();
			// with no inner disciple the create button is greyed
			Click("Wnd_GameMain/MainMenu/School");
			Assert.Contains("grayed", Shown("Wnd_School", "create"));
			Click("Wnd_School/frame/n5");
			Disciple(0);
			// with one, the player names the sect, picks its suffix and founds it
			Click("Wnd_GameMain/MainMenu/School");
			Assert.DoesNotContain("grayed", Shown("Wnd_School", "create"));
			Click("Wnd_School/create");
			Game.Type("Wnd_Message/input/title", "青云");
			Click("Wnd_Message/SuffixBnt");
			Click("Wnd_SelectCommon/n25/0");
			Click("Wnd_SelectCommon/n27");
			Click("Wnd_Message/n27");
			Assert.True(SchoolMgr.Instance.Created);
			Assert.Equal(g_emSchoolLevel.Zhai, SchoolMgr.Instance.Level);
			Assert.Equal("青云派", SchoolMgr.Instance.Name);
			Assert.Contains("\"青云派\"", Shown("Wnd_School", "frame"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BreakthroughIsChosenAtTheNeckAndRunAtThePlaceClicked()
		{
			Game.NewGame();
			Npc npc = Disciple(0);
			NpcPractice p = npc.PropertyMgr.Practice;
			GongStageNeck neck = p.CurStage.Necks[0];
			float lingmax = npc.GetProperty("NpcLingMaxValue");
			p.AddPractice(p.CurStage.Value);
			Assert.True(p.TouchNeck);
			// his ling is full and his mind calm, so the breakthrough can be tried and is sure
			npc.AddLing(npc.MaxLing);
			npc.Needs.AddNeedValue(g_emNeedType.MindState, 100);
			// the neck's flag on the practice tab opens the breakthrough window; its button asks for a place on the map
			OpenPractice(0);
			Click("Wnd_NpcInfo/Practice/n106/nick1/right");
			Assert.Contains(neck.DisplayName, Shown("Wnd_BrokenNeck", "neckname"));
			Assert.DoesNotContain("grayed", Shown("Wnd_BrokenNeck", "n145"));
			Click("Wnd_BrokenNeck/n145");
			Game.ClickMap(World.Instance.map.GetWalkableAround(npc.Key + 3, 2));
			Click("Wnd_Message/n30");
			Assert.True(Game.RunClosingTalks(() => npc.JobEngine.CurJob is JobBrokenNeck, 20));
			Assert.True(Game.RunClosingTalks(() => !p.TouchNeck, 200));
			Assert.Equal(0, p.NeckTryCount);
			Assert.Equal(lingmax + neck.AddLingMax, npc.GetProperty("NpcLingMaxValue"));
			Assert.False(Wnd_BrokenNeck.Instance.isShowing);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TalismanIsPaintedOnSpellPaperChosenOnTheMap()
		{
			Game.NewGame();
			Npc npc = Disciple(0);
			Rise(npc, 0);
			Map map = World.Instance.map;
			ItemThing paper = ThingMgr.Instance.AddItemThing(map.GetWalkableAround(npc.Key + 3, 2), "Item_SpellPaper", map, 1);
			// the disciple's "paint a talisman" command, the paper clicked on the map, a few strokes in the painter, done
			Click("Wnd_GameMain/lisNpcs/0");
			Assert.Contains("[3]: Button \"画符\"", UITest.Dump());
			Click("Wnd_GameMain/thinginfo/cmdbnts/3");
			Game.ClickMap(paper.Key);
			for (int i = 0; i < 5; i++)
			{
				Host.SetMouse(new Vector3(100 + i * 10, 100 + i * 5, 0));
				Host.Click(0);
				Host.Frame();
			}
			Click("Wnd_FuPatinter/n51");
			CommandPaintCharm cmd = npc.CheckCommandSingle("PaintCharm") as CommandPaintCharm;
			Assert.Equal(paper.ID, cmd.ItemId);
			// he fetches the paper and paints: the paper is used up, the talisman lies beside him, his ling spent
			float ling = npc.LingV;
			Assert.True(Game.RunClosingTalks(() => npc.JobEngine.CurJob is JobPaintCharm, 100));
			Assert.True(Game.RunClosingTalks(() => !(npc.JobEngine.CurJob is JobPaintCharm), 100));
			ItemThing charm = ThingMgr.Instance.FindThingByID(cmd.CharmItemId) as ItemThing;
			Assert.Equal(g_emItemLable.Spell, charm.def.Item.Lable);
			Assert.Equal(npc.GetName(), charm.Author);
			Assert.True(charm.InWhoseBag <= 0 && charm.IsValid);
			Assert.False(paper.IsValid);
			Assert.Equal(ling - 200, npc.LingV, 1f);
			Assert.Equal(1, SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Fu));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MasterTakesAnApprenticeAndTeachesHimAnEsoterica()
		{
			Game.NewGame();
			Npc master = Disciple(0);
			Npc him = Disciple(1);
			// a master needs the golden core (the third stage)
			Rise(master, 2);
			// the pupil's "take a master" command lists the disciples who can be one; the master receives him
			Click("Wnd_GameMain/lisNpcs/1");
			Click("Wnd_GameMain/thinginfo/cmdbnts/2");
			Assert.Contains(master.GetName(), Shown("Wnd_SelectNpc", "[0]"));
			Click("Wnd_SelectNpc/n25/0");
			Click("Wnd_SelectNpc/n27");
			Assert.Equal(master.ID, him.PropertyMgr.Practice.MasterID);
			Assert.True(Game.RunClosingTalks(() => master.PropertyMgr.Practice.ApprenticeList != null && master.PropertyMgr.Practice.ApprenticeList.Contains(him.ID), 600));
			// the master has learnt an esoterica from a book; the pupil has the insight that half of it takes
			EsotericaData eso = EsotericaMgr.Instance.RandomEsoterica(1);
			master.PropertyMgr.Practice.AddEsotericaList(eso.Name);
			NpcPractice p = him.PropertyMgr.Practice;
			float half = p.GetTreeExpNeed(eso.Difficulty) / 2;
			p.AddTreeExp(half, true);
			// the master's "teach" command, the pupil clicked on the map, the esoterica chosen: he walks to him and teaches it
			Game.CloseOpeningNotes();
			Click("Wnd_GameMain/lisNpcs/0");
			Assert.Contains("[5]: Button \"传授\"", UITest.Dump());
			Click("Wnd_GameMain/thinginfo/cmdbnts/5");
			Game.ClickMap(him.view.transform.position);
			Assert.Contains(eso.DisplayName, Shown("Wnd_SelectCommon", "[0]"));
			Click("Wnd_SelectCommon/n25/0");
			Click("Wnd_SelectCommon/n27");
			Click("Wnd_Message/n27");
			Assert.True(Game.RunClosingTalks(() => master.JobEngine.CurJob is JobTeachHim, 900));
			Assert.True(Game.RunClosingTalks(() => p.EsotericaList != null && p.EsotericaList.Contains(eso.Name), 400));
			Assert.True(p.TreeExp < half);
			Assert.Null(master.CheckCommandSingle("TeachHim"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DemonMindRisingBringsADemonFitThatPasses()
		{
			Game.NewGame();
			Npc npc = Disciple(0);
			// his demon mind leaps (as a bad mood drives it up): he falls into a fit
			npc.Needs.AddNeedValue(g_emNeedType.Demons, 50);
			Assert.NotNull(npc.CheckCommandSingle("IamDemon"));
			Assert.True(Game.RunClosingTalks(() => npc.JobEngine.CurJob != null && npc.JobEngine.CurJob.GetType().Name.StartsWith("JobDemon"), 20));
			Assert.True(npc.CheckHealthState(g_emNpcHealthState.Demon));
			// the sect's list shows him in it
			Assert.Contains("\"" + npc.JobEngine.CurJob.jobdef.DisplayName + "\"", Shown("Wnd_GameMain", "n11"));
			// the fit passes: he is himself again, and a while passes before the next
			Assert.True(Game.RunClosingTalks(() => npc.CheckCommandSingle("IamDemon") == null, 400, 5f));
			Assert.False(npc.CheckHealthState(g_emNpcHealthState.Demon));
			Assert.NotNull(npc.PropertyMgr.FindModifier("SysDemonColdDown"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AbsorbLingMagicDrawsTheLingThatALingStoneGivesTheGroundAtThePlaceClicked()
		{
			Game.NewGame();
			Npc npc = Game.MakeDisciple(0);
			// the first node of his gong's tree teaches him the magic; he holds no ling
			Game.LearnFirstNode(0);
			Assert.Equal(0, npc.LingV);
			// a ling stone holds ling and gives the ground around it ling
			Map map = World.Instance.map;
			ItemThing stone = ThingMgr.Instance.AddItemThing(map.GetWalkableAround(npc.Key + 3, 2), "Item_LingStone", map, 1);
			Assert.Equal(100, stone.LingV);
			Assert.True(Game.RunClosingTalks(() => map.GetLing(stone.Key) >= 50, 20));
			// the magic's button in his panel, then the place on the map
			Click("Wnd_GameMain/lisNpcs/0");
			Assert.Contains("[2]: Button \"" + PracticeMgr.Instance.GetMagicDef("Magic_AbsorbLing").DisplayName + "\"", UITest.Dump());
			Click("Wnd_GameMain/thinginfo/magicbnts/2");
			Game.ClickMap(stone.Key);
			Assert.Equal("Magic_AbsorbLing", npc.CheckCommandSingle("AbsorbLing").WorkParam3);
			// when his present job ends he sits there and draws the ling into himself until he is full
			Assert.True(Game.RunClosingTalks(() => npc.JobEngine.CurJob is JobAbsorbLing, 250, 2f));
			Assert.True(Game.RunClosingTalks(() => !(npc.JobEngine.CurJob is JobAbsorbLing), 200));
			Assert.Equal(stone.Key, npc.Key);
			Assert.Equal(npc.MaxLing, npc.LingV);
			Assert.Null(npc.CheckCommandSingle("AbsorbLing"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DiscipleSentToStayRestsAsLongAsHeStayed()
		{
			Game.NewGame();
			Npc npc = Disciple(0);
			Click("Wnd_GameMain/MainMenu/School");
			Click("Wnd_School/create");
			Game.Type("Wnd_Message/input/title", "青云");
			Click("Wnd_Message/n27");
			Assert.True(Game.RunClosingTalks(() => !GRoot.inst.hasModalWindow, 20));
			Click("Wnd_School/frame/n5");
			Game.CloseOpeningNotes();
			// the world map (M), the town below the mountain, "stay", the disciple picked: the way there is short, no question asked
			Host.PressKey(KeyCode.M);
			Host.Frame();
			GComponent map = Wnd_World.Instance.contentPane.GetChild("map").asCom;
			Click("Wnd_World/map/" + map.GetChildIndex(map.GetChildren().First(c => c.text == PlacesMgr.Instance.GetPlaceDef("Place_Town").DisplayName)));
			Click("Wnd_World/stay");
			Assert.Contains(npc.GetName(), Shown("Wnd_SelectNpc", "[0]"));
			Click("Wnd_SelectNpc/n25/0");
			Click("Wnd_SelectNpc/n27");
			Assert.False(GRoot.inst.GetChildren().Any(w => w is Wnd_Message));
			Host.PressKey(KeyCode.M);
			Host.Frame();
			// he flies off the map and travels to the town
			Assert.True(Game.RunClosingTalks(() => PlacesMgr.Instance.CheckNpcExplore(npc), 600));
			PlacesMgr.MapExploreData data = PlacesMgr.Instance.MapExplors.Single(d => d.NpcID == npc.ID);
			Assert.True(data.IsStay);
			Assert.True(Game.RunClosingTalks(() => data.Stage == 1, 600));
			// setup: the 28 days of a stay gone by
			data.StageP = 600 * 7 * 4;
			Assert.True(Game.RunClosingTalks(() => data.Stage == 2, 20));
			ModifierBase mod = npc.PropertyMgr.FindModifier("Modifier_Sys_CanNotExperience");
			Assert.NotNull(mod);
			Assert.True(mod.Duration >= 600 * 7 * 4);
			Assert.Empty(Host.Exceptions);
		}
	}
}
