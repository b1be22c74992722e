/*
 * Checks how NPCs are made, related and changed in a new game: names, backstories and skills from
 * race data, favour and named relations, kicking, promotion, ageing and death, save and load,
 * features, newcomers and walkers, and a Lua mod's hooks. The helpers read the player's active
 * NPCs, their moods and the name files, click hints away, and turn every disciple into one line of
 * text, so the disciples before a save and after a load can be compared as strings. Many tests act
 * through the UI with Game.Click and UITest.Click and then run frames with Game.RunUntil until a
 * state shows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace XiaWorld.Tests
{
	public class NpcTests
	{
		private static List<Npc> Disciples()
		{
			// Only the player's active NPCs; kicked, dead and joiner NPCs are not in it, as the
			// tests below check.
			return World.Instance.map.Things.GetPlayerActiveNpcs();
		}

		private static bool HasMood(Npc npc, string name)
		{
			return npc.PropertyMgr.MoodData.MoodList.Values.SelectMany(l => l).Any(m => m.def.Name == name);
		}

		private static string[] Lines(string file)
		{
			// Lines are trimmed, so a generated name can be matched against a line with stray
			// spaces.
			return File.ReadAllLines(GFileUtil.LocateFile("Settings/Display/NpcName/" + file)).Select(l => l.Trim()).ToArray();
		}

		// Hints (the talk panel) come up as windows first open; a click anywhere reads them through.
		private static void ReadHints()
		{
			// Clicks the text on each frame the panel shows and stops on the first frame it is
			// hidden; the assert fails after 20 frames.
			Assert.True(Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					UITest.Click("Wnd_TalkPanel/Txt");
				return !Wnd_TalkPanel.Instance.isShowing;
			}, 20));
		}

		// Who each disciple is: name, rank, age, backstories, features and what they add, favour and relations to the others.
		private static string People()
		{
			// Ordinal order by name keeps the text the same whatever order the NPCs are held in,
			// which the save and load test relies on.
			return string.Join("\n", Disciples().OrderBy(n => n.GetName(), System.StringComparer.Ordinal).Select(n =>
			{
				NpcPropertyMgr pm = n.PropertyMgr;
				// Age to three decimals, so a load that shifts age slightly still fails the
				// comparison.
				return string.Join(" ", n.GetName(), n.Sex, n.Rank, n.Age.ToString("F3"), n.MaxAge,
					string.Join(",", pm.BackStory.Where(b => b != null).Select(b => b.ID)),
					string.Join(",", pm.FeatureList.Select(f => f.Name)), n.GetProperty("ConstructionSpeed"),
					string.Join(",", Disciples().Where(o => o != n).OrderBy(o => o.GetName(), System.StringComparer.Ordinal).Select(o =>
					{
						NpcRelation.NpcRelationData d = pm.RelationData.GetRelationData(o);
						List<string> rs = pm.RelationData.GetRelationShip(o);
						// Prints "-" when there is no favour data; labels are name x stack, and
						// named relations follow in braces.
						return o.GetName() + ":" + (d == null ? "-" : d.Value + "[" + string.Join("|", d.Lables.Select(l => l.GetName() + "x" + l.Stack)) + "]")
							+ (rs == null ? "" : "{" + string.Join("|", rs) + "}");
					})));
			}));
		}

		[Fact]
		public void CalledNpcIsMadeFromItsRaceAndBackstories()
		{
			Game.NewGame();
			RaceDef race = NpcMgr.Instance.GetRaceDef("Human");
			Npc npc = ThingMgr.Instance.CallNpc("Human", g_emNpcRichLable.Normal, 0);
			NpcPropertyMgr pm = npc.PropertyMgr;

			// Prefix from the race's prefix file; suffix from the female or male suffix file by
			// sex.
			Assert.Contains(pm.PrefixName, Lines(race.NameGeneratorPrefix));
			Assert.Contains(pm.SuffixName, Lines(npc.Sex == g_emNpcSex.Female ? race.NameGeneratorFemaleSuffix : race.NameGeneratorMaleSuffix));
			Assert.True(npc.Sex == g_emNpcSex.Male || npc.Sex == g_emNpcSex.Female);
			List<NpcBackstoryData> stories = pm.BackStory.Where(s => s != null).ToList();
			Assert.NotEmpty(stories);
			foreach (NpcBackstoryData s in stories)
			{
				Assert.Equal("Human", s.Race);
				Assert.True(s.Sex == g_emNpcSex.None || s.Sex == npc.Sex);
				// No backstory may begin after the NPC's age.
				Assert.True(npc.Age >= s.BeginYear);
			}
			Assert.True(npc.Age >= race.AdultAge && npc.Age < npc.MaxAge);
			// Index 0 is skipped. Each skill must be at least the backstories' sum capped at 20;
			// e.g. 8 + 15 gives a cap of 20.
			for (int j = 1; j < (int)g_emNpcSkillType._Count; j++)
			{
				int level = Mathf.Min(20, stories.Sum(s => s.SkillLevel[j]));
				Assert.True(pm.SkillData.GetSkillLevel((g_emNpcSkillType)j) >= level, ((g_emNpcSkillType)j).ToString());
			}
			Assert.NotEmpty(pm.FeatureList);
			foreach (NpcFeatureDef f in pm.FeatureList)
				Assert.False(f.Mutex != null && pm.FeatureList.Any(o => f.Mutex.Contains(o.Name)), f.Name);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DisciplesWhoMeetLikeThoseOfTheSameBackstoryAndTheInfoWindowShowsIt()
		{
			Game.NewGame();
			List<Npc> npcs = Disciples();
			foreach (Npc a in npcs)
			{
				foreach (Npc b in npcs.Where(n => n != a))
				{
					NpcRelation.NpcRelationData d = a.PropertyMgr.RelationData.GetRelationData(b);
					Assert.NotNull(d);
					// The SameBackstory label must be there exactly when the two share a
					// backstory.
					bool same = a.PropertyMgr.BackStory.Any(s => s != null && b.PropertyMgr.BackStory.Contains(s));
					Assert.Equal(same, d.Lables.Any(l => l.Name == "SameBackstory"));
				}
			}
			// the player picks the first disciple's head, then its mood page, where the favour towards each other one is listed
			Npc me = npcs[0];
			Game.Click("Wnd_GameMain/lisNpcs/0");
			ReadHints();
			Game.Click("Wnd_GameMain/thinginfo/NpcInfoBnts/Mood");
			ReadHints();
			Assert.True(Wnd_NpcInfo.Instance.isShowing);
			// Row i of the mood page is taken to be the i-th other disciple in list order,
			// skipping me.
			for (int i = 0; i < npcs.Count - 1; i++)
			{
				Npc him = npcs.Where(n => n != me).ElementAt(i);
				Game.Click("Wnd_NpcInfo/n121/n130/" + i);
				string shown = UITest.Dump();
				NpcRelation.NpcRelationData d = me.PropertyMgr.RelationData.GetRelationData(him);
				// N0 prints the favour without decimals.
				Assert.Contains(string.Format("{0}对{1}的好感:{2:N0}", me.GetName(), him.GetName(), d.Value), shown);
				foreach (var l in d.Lables)
					Assert.Contains(string.Format("{0} +{1:N0}", l.GetName(), l.Value), shown);
			}
			// At least one of the others already carries a label from the start.
			Assert.Contains(npcs.Skip(1), him => me.PropertyMgr.RelationData.GetRelationData(him).Lables.Count > 0);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FavourStacksUpToItsLimitAndSetsTheRelationLevel()
		{
			Game.NewGame();
			List<Npc> npcs = Disciples();
			Npc a = npcs[0], b = npcs[1], c = npcs[2];
			NpcRelation r = a.PropertyMgr.RelationData;
			float start = r.GetRelationData(b).Value;
			string rid;
			// Five ThankTreat give only 30 in all: three stacks at 10 each, the last two add
			// nothing.
			for (int i = 0; i < 5; i++)
				a.AddFavour(b, "ThankTreat");
			// three stacks at most, and under 60 no named level yet
			Assert.Equal(start + 30f, r.GetRelationData(b).Value);
			Assert.Equal(g_emRelationLevel.None, r.GetMaxRelationLevel(b, out rid));
			for (int i = 0; i < 3; i++)
				a.AddFavour(b, "ThankHufa");
			Assert.Equal(g_emRelationLevel.Friend, r.GetMaxRelationLevel(b, out rid));
			Assert.Null(rid);
			// a named relation outranks favour
			r.AddRelationShip(b, "Spouse");
			// A second Spouse leaves one entry: GetRelationShip lists it once, and the name cache
			// holds b once.
			r.AddRelationShip(b, "Spouse");
			Assert.Equal(g_emRelationLevel.Lover, r.GetMaxRelationLevel(b, out rid));
			Assert.Equal("Spouse", rid);
			Assert.Equal(new List<string> { "Spouse" }, r.GetRelationShip(b));
			Assert.Single(r.m_mapNameCache, c => c.ID == b.ID);

			// Six harmful entries push favour down, and it stops at -100.
			for (int i = 0; i < 3; i++)
				a.AddFavour(c, "BeAttack");
			for (int i = 0; i < 3; i++)
				a.AddFavour(c, "BeMagicBad");
			// favour is held within -100..100
			Assert.Equal(-100f, r.GetRelationData(c).Value);
			Assert.Equal(g_emRelationLevel.Enemy, r.GetMaxRelationLevel(c, out rid));
			// Favour towards oneself gives null.
			Assert.Null(a.AddFavour(a, "ThankTreat"));
		}

		[Fact]
		public void FavourWithADurationFadesAfterItsDaysButLastingOnesStay()
		{
			Game.NewGame();
			List<Npc> npcs = Disciples();
			Npc a = npcs[0], b = npcs[1];
			NpcRelation.NpcRelationData d = a.PropertyMgr.RelationData.GetRelationData(b);
			a.AddFavour(b, "PersonalEnemy");
			a.AddFavour(b, "BeAttack");
			float t = World.Instance.TolSecond;
			Assert.True(Game.RunUntil(() => !d.Lables.Any(l => l.Name == "BeAttack"), 1000, 5f));
			// At least Duration days of 600 seconds passed, less 10 seconds of slack.
			Assert.True(World.Instance.TolSecond - t >= NpcMgr.Instance.GetFavourDef("BeAttack").Duration * 600f - 10f);
			Assert.Contains(d.Lables, l => l.Name == "PersonalEnemy");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void KickedDiscipleLeavesUpsetsTheOthersAndIsRememberedOnlyByName()
		{
			Game.NewGame();
			List<Npc> npcs = Disciples();
			Npc gone = npcs[1];
			Npc a = npcs[0];
			a.PropertyMgr.RelationData.AddRelationShip(gone, "Friend");
			SchoolMgr.Instance.KickNpc(gone.ID);
			Assert.Equal(g_emNpcRank.Joiner, gone.Rank);
			Assert.DoesNotContain(gone, Disciples());
			// The one with a Friend relation to the kicked NPC gets Kick3, another disciple Kick1.
			Assert.True(HasMood(a, "Kick3"));
			Assert.True(HasMood(npcs[2], "Kick1"));
			Assert.True(Game.RunUntil(() =>
			{
				// Picks the first choice whenever a story window shows, until the kicked NPC is no
				// longer valid.
				if (GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect))
					UITest.Click("Wnd_StorySelect/selection/0");
				return !gone.IsValid;
			}, 2000));
			NpcRelation r = a.PropertyMgr.RelationData;
			Assert.Null(r.GetRelationData(gone));
			Assert.Null(r.GetRelationShip(gone));
			// The relation data are gone, but the name cache keeps the Friend relation with ID 0
			// and the departed NPC's name.
			Assert.Contains(r.m_mapNameCache, c => c.R == "Friend" && c.ID == 0 && c.PName + c.SName == gone.GetName());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WorkerBecomesDiscipleAfterTheGongIsChosenAndActsAsOne()
		{
			Game.NewGame();
			// Assumes a new game has a worker; a worker has the Build behaviour.
			Npc npc = Disciples().First(n => n.Rank == g_emNpcRank.Worker);
			Assert.Contains(npc.PropertyMgr.FeatureList, f => f.Name == "Sys_Worker");
			Assert.True(npc.JobEngine.BehaviouSetting.ContainsKey(g_emBehaviourWorkKind.Build));
			SchoolMgr.Instance.UpNpc2Disciple(npc);
			Host.Frame();
			// Picks the first gong in the list, confirms, then closes the message.
			Game.Click("Wnd_SelectGongs2/list/0/n0");
			Game.Click("Wnd_SelectGongs2/list/0/n39");
			Game.Click("Wnd_Message/n30");
			Assert.True(Game.RunUntil(() => npc.Rank == g_emNpcRank.Disciple, 400));
			// The gong he learns is the school's first gong.
			Assert.Equal(PracticeMgr.Instance.GetGongDef(SchoolMgr.Instance.GongList[0]), npc.PropertyMgr.Practice.Gong);
			Assert.Contains(npc.PropertyMgr.FeatureList, f => f.Name == "Sys_Disciple");
			Assert.DoesNotContain(npc.PropertyMgr.FeatureList, f => f.Name == "Sys_Worker");
			// an inner disciple does no chores: its behaviours were made anew for its rank
			Assert.False(npc.JobEngine.BehaviouSetting.ContainsKey(g_emBehaviourWorkKind.Build));
			// the first disciple's story is told; once read, the disciple practises in the time plan's free hours
			Assert.True(Game.RunUntil(() =>
			{
				if (GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect))
					UITest.Click("Wnd_StorySelect/selection/0");
				return npc.JobEngine.CurJob is JobBasePractice;
			}, 200));
			Assert.Equal(g_emTimePlanning.Free, SchoolMgr.Instance.GetTimePlanning());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void OldNpcDiesWhenItsYearsRunOutAndTheOthersMournIt()
		{
			Game.NewGame();
			List<Npc> npcs = Disciples();
			Npc old = npcs[2];
			float age = old.Age, t = World.Instance.TolSecond;
			Game.RunUntil(() => false, 40);
			// Elapsed seconds over a year of 600 * YearLength seconds; his age must have grown by
			// that within 20%.
			float year = (World.Instance.TolSecond - t) / (600f * World.Instance.Weather.YearLength);
			Assert.InRange(old.Age - age, year * 0.8f, year * 1.2f);
			npcs[0].PropertyMgr.RelationData.AddRelationShip(old, "Friend");
			// Leaves him 0.0001 years short of MaxAge, so his years run out within a few frames.
			old.PropertyMgr.AddAge(old.MaxAge - old.Age - 0.0001f);
			Assert.True(Game.RunUntil(() => old.IsDeath, 100));
			Assert.Equal("寿元耗尽", old.DieCause);
			Assert.DoesNotContain(old, Disciples());
			// a friend mourns a friend (named as such), the other a fellow disciple
			NpcMoodMgr.NpcMood friend = npcs[0].PropertyMgr.MoodData.MoodList.Values.SelectMany(l => l).FirstOrDefault(m => m.def.Name == "Death3");
			Assert.NotNull(friend);
			// The friend's mood names the dead one as 朋友 followed by his name.
			Assert.Equal("朋友" + old.GetName(), friend.ExDesc);
			Assert.True(HasMood(npcs[1], "Death1"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SavedAndLoadedDisciplesKeepWhoTheyAreAndWhomTheyLike()
		{
			Game.NewGame();
			List<Npc> npcs = Disciples();
			npcs[0].AddFavour(npcs[1], "ThankTreat");
			npcs[0].AddFavour(npcs[1], "ThankTreat");
			npcs[2].PropertyMgr.RelationData.AddRelationShip(npcs[0], "Friend");
			npcs[2].PropertyMgr.AddFeature("Glutton");
			// Snapshot of all disciples as text before saving, compared after loading.
			string people = People();
			Game.Click("Wnd_GameMain/MainMenu/System");
			Game.Click("PopupMenu/list/存档");
			Game.Type("Wnd_Save/input", "npc");
			Game.Click("Wnd_Save/n3");
			Assert.True(Game.RunUntil(() => UITest.Dump().Contains("存档完毕！"), 20));

			// loaded as the main menu's load list does it
			Scenes.Start(Scenes.FindData(System.AppContext.BaseDirectory), Application.persistentDataPath, false);
			GameWatch watch = new GameObject("GameWatch").AddComponent<GameWatch>();
			// Reads the save's head and hands its version and mode to GameWatch before the scene
			// loads.
			SaveMgr.SaveHead head = GameUlt.GetFileHead(GFileUtil.LocateFile("/saves/npc.save"));
			watch.LoadFile = "npc";
			watch.LoadVersion = head.V;
			watch.Mode = head.M;
			SceneManager.LoadScene("GameWorld");
			Assert.True(Game.RunUntil(() => Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.isShowing && MainManager.Instance.Runing, 1000));
			Assert.Equal(people, People());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheOpeningsTeacherIsMadeFromHisReincarnationData()
		{
			Game.NewGame();
			// Exactly one NPC has Reaincarnate 10000, and its data come from the entry with that
			// ID.
			Npc teacher = ThingMgr.Instance.NpcList.Single(n => n.Reaincarnate == 10000);
			ReincarnateData data = NpcMgr.Instance.GetReincarnateDataByID(10000);
			Assert.Equal(data.LastName, teacher.PropertyMgr.PrefixName);
			Assert.Equal(data.FristName, teacher.PropertyMgr.SuffixName);
			Assert.Equal(data.Sex, teacher.Sex);
			// Age may be up to one year past the data's.
			Assert.InRange(teacher.Age, data.Age, data.Age + 1);
			Assert.Contains(teacher.PropertyMgr.BackStory, s => s != null && s.ID == data.BackStory1);
			Assert.True(teacher.IsLead);
		}

		[Fact]
		public void FeatureAddsItsModifierAndDrivesOutItsOpposite()
		{
			Game.NewGame();
			// Relies on a disciple of a new game having Lazy.
			Npc npc = Disciples().First(n => n.PropertyMgr.FeatureList.Any(f => f.Name == "Lazy"));
			float lazy = npc.GetProperty("ConstructionSpeed");
			npc.PropertyMgr.AddFeature("Diligent");
			float diligent = npc.GetProperty("ConstructionSpeed");
			Assert.DoesNotContain(npc.PropertyMgr.FeatureList, f => f.Name == "Lazy");
			Assert.Contains(npc.PropertyMgr.FeatureList, f => f.Name == "Diligent");
			npc.PropertyMgr.RemoveFeature("Diligent");
			float plain = npc.GetProperty("ConstructionSpeed");
			Assert.True(lazy < plain && plain < diligent, lazy + " " + plain + " " + diligent);
			// Diligent multiplies by 1.2, to three decimals: e.g. plain 1.0 gives 1.2.
			Assert.Equal(plain * 1.2f, diligent, 3);
		}

		// A newcomer who asks to join, as the join event brings one: a guest of the sect until taken in.
		private static Npc Joiner()
		{
			World.Instance.map.AddJoiner("Human", 1, 1, 0);
			// The new NPC is taken to be the last one in NpcList.
			Npc joiner = ThingMgr.Instance.NpcList.Last();
			Assert.Equal(g_emNpcRank.Joiner, joiner.Rank);
			Assert.Equal(Fight.g_emFightCamp.Friend, joiner.Camp);
			Assert.DoesNotContain(joiner, Disciples());
			// it walks in and waits to be taken in
			Assert.True(Game.RunUntil(() => joiner.JobEngine.CurJob is JobWaitHelp && joiner.JobEngine.CurJob.GetCurToil() is ToilIdle, 400));
			// The test expects HelperType 2 on a waiting joiner.
			Assert.Equal(2, joiner.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType));
			return joiner;
		}

		[Fact]
		public void JoinerWaitsToBeTakenInAndJoinsWhenThePlayerAccepts()
		{
			Game.NewGame();
			Npc joiner = Joiner();
			// the player selects the newcomer, then clicks its 收留 button; a disciple goes to talk with it
			UILogicMode_Select.Instance.SelectThing(joiner);
			Host.Frame();
			ReadHints();
			Assert.Contains("收留", UITest.Dump());
			Game.Click("Wnd_GameMain/thinginfo/cmdbnts/0");
			// The button puts a WalkerAccept command on the joiner; it is cleared once the joiner
			// is taken in.
			Assert.NotNull(joiner.CheckCommandSingle("WalkerAccept"));
			Assert.True(Game.RunUntil(() => joiner.Rank == g_emNpcRank.Worker, 600));
			Assert.Equal(Fight.g_emFightCamp.Player, joiner.Camp);
			Assert.Contains(joiner, Disciples());
			Assert.True(HasMood(joiner, "JoinSchool"));
			Assert.False(joiner.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping));
			Assert.Null(joiner.CheckCommandSingle("WalkerAccept"));
			Assert.Empty(Host.Exceptions);
		}

		// A passer-by who asks for help (a walker event of type 1), selected by the player once it waits.
		private static Npc Walker()
		{
			// Type 1, as the comment above says; the new walker is the last in NpcList.
			World.Instance.map.AddWalker("Human", 1, null, 1, 0, null);
			Npc walker = ThingMgr.Instance.NpcList.Last();
			Assert.True(Game.RunUntil(() => walker.JobEngine.CurJob is JobWaitHelp && walker.JobEngine.CurJob.GetCurToil() is ToilIdle, 400));
			// the player closes what the game put up, then clicks the walker on the map
			Game.CloseDialogs();
			Game.ClickMap(walker.Pos);
			ReadHints();
			Assert.Same(walker, UILogicMode_Select.Instance.CurSelectThing);
			return walker;
		}

		[Fact]
		public void WalkerAskingForHelpIsHelpedWhenThePlayerSaysSo()
		{
			Game.NewGame();
			Npc walker = Walker();
			float good = SchoolMgr.Instance.GoodScore;
			Game.ClickCommand("帮助");
			Assert.True(Game.RunUntil(() => HasMood(walker, "WalkerBeHelp"), 600));
			// Helping raises GoodScore by exactly 1, while the walker stays a Joiner outside the
			// sect.
			Assert.Equal(good + 1, SchoolMgr.Instance.GoodScore);
			Assert.False(walker.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping));
			Assert.Equal(g_emNpcRank.Joiner, walker.Rank);
			Assert.DoesNotContain(walker, Disciples());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WalkerPersuadedByTheChosenDiscipleJoinsTheSect()
		{
			Game.NewGame();
			Npc walker = Walker();
			Game.ClickCommand("劝说");
			// Selects the first NPC in the list, then confirms.
			Game.Click("Wnd_SelectNpc/n25/0");
			Game.Click("Wnd_SelectNpc/n27");
			CommandWalkerHelp cmd = walker.CheckCommandSingle("WalkerPersuade") as CommandWalkerHelp;
			Assert.NotNull(cmd);
			// BindNpc holds the ID of the disciple sent to persuade.
			Npc talker = ThingMgr.Instance.FindThingByID(cmd.BindNpc) as Npc;
			Assert.Contains(talker, Disciples());
			Assert.True(Game.RunUntil(() => walker.Rank == g_emNpcRank.Worker, 600));
			Assert.Equal(Fight.g_emFightCamp.Player, walker.Camp);
			Assert.Contains(walker, Disciples());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void JoinerNotTakenInLeavesTheMap()
		{
			Game.NewGame();
			Npc joiner = Joiner();
			// Never taken in, he leaves the NPC list within 800 frames.
			Assert.True(Game.RunUntil(() => !ThingMgr.Instance.NpcList.Contains(joiner), 800, 2f));
			Assert.False(joiner.IsValid);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void LuaModStepsWithTheGameReachesTheWorldAndKeepsItsSave()
		{
			Game.NewGame();
			// OnStep counts steps and copies the day count, OnSave returns the count as text,
			// OnLoad keeps the value it is given.
			LuaMgr.Instance.DoString(@"
local m = GameMain:NewMod('NpcTestsMod')
function m:OnStep(dt) self.steps = (self.steps or 0) + 1 self.day = world.DayCount end
function m:OnSave() return tostring(self.steps) end
function m:OnLoad(v) self.loaded = v end");
			Game.RunUntil(() => false, 10);
			// The mod's table is found under GameMain.Mods by its name.
			XLua.LuaTable mod = LuaMgr.Instance.Env.Global.Get<XLua.LuaTable>("GameMain").Get<XLua.LuaTable>("Mods").Get<XLua.LuaTable>("NpcTestsMod");
			// Lua numbers come back as double.
			double steps = mod.Get<string, double>("steps");
			Assert.True(steps >= 10);
			Assert.Equal(World.Instance.DayCount, mod.Get<string, double>("day"));
			var data = new SaveLoad.SL_GAME();
			LuaMgr.Instance.Save(data);
			// ModSave holds the saved value keyed by the mod's name, in Lua table syntax.
			Assert.Contains("[\"NpcTestsMod\"]=\"" + steps + "\"", data.ModSave);
			LuaMgr.Instance.Load(data);
			// Loading the same data hands OnLoad the value OnSave gave.
			Assert.Equal(steps.ToString(), mod.Get<string, string>("loaded"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
