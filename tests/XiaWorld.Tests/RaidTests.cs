using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;
using XiaWorld.Fight;

namespace XiaWorld.Tests
{
	public class RaidTests
	{
		// The NPC's head in the list, the attack button of his panel, a click on the target on the map.
		private static void OrderAttack(Npc npc, Npc target)
		{
			// The NPC's place in GetPlayerActiveNpcs is taken as his place in the head list.
			Click("Wnd_GameMain/lisNpcs/" + World.Instance.map.Things.GetPlayerActiveNpcs().IndexOf(npc));
			Click("Wnd_GameMain/thinginfo/atk");
			Game.ClickMap(target.view.transform.position);
		}

		// A click, the tip talks it brings up closed as the player would.
		private static void Click(string path)
		{
			Game.Click(path);
			// The predicate is always false, so this runs the full 4 in steps of 0.02, closing any
			// talk that shows up.
			Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					Game.Click("Wnd_TalkPanel/Txt");
				return false;
			}, 4, 0.02f);
		}

		[Fact]
		public void ADisciplesFightOnAnNpcThatIsDownedEnds()
		{
			Game.NewGame();
			var disciples = World.Instance.map.Things.GetPlayerActiveNpcs();
			Npc attacker = disciples[0];
			Npc target = disciples[1];
			// the attack order on the other NPC, and the warning that he is no enemy confirmed
			OrderAttack(attacker, target);
			// The warning that the target is no enemy is confirmed.
			Game.Click("Wnd_Message/n30");
			Assert.True(attacker.FightBody.IsFighting);
			Assert.True(attacker.JobEngine.IsInJob("JobFight"));
			// The wait lasts until the target is actually hurt, so the fight is real before he is
			// downed.
			Assert.True(Game.RunUntil(() => target.PropertyMgr.BodyData.DamageParts.Count > 0, 200));

			// his legs broken, the target is down: the fight is over
			target.PropertyMgr.BodyData.AddDamage("LeftLeg", "Cut", 0.95f);
			target.PropertyMgr.BodyData.AddDamage("RightLeg", "Cut", 0.95f);
			Assert.True(Game.RunUntil(() => target.CheckHealthState(g_emNpcHealthState.Downed), 2));
			Assert.True(Game.RunUntil(() => !attacker.FightBody.IsFighting && !attacker.JobEngine.IsInJob("JobFight"), 10));
			Assert.False(target.IsDeath);
			Assert.Empty(Host.Exceptions);
		}

		// Closes the story windows and tip talks that stop the game, as the player would.
		private static void CloseTalks()
		{
			// A story choice takes its first option.
			if (GRoot.inst.GetChildren().Any(w => w is Wnd_StorySelect))
				UITest.Click("Wnd_StorySelect/selection/0");
			if (Wnd_TalkPanel.Instance.isShowing)
				UITest.Click("Wnd_TalkPanel/Txt");
		}

		private static bool Out(Npc npc)
		{
			// An NPC is out if he has been removed, has died, or can no longer act.
			return !npc.IsValid || npc.IsDeath || !npc.CanDoAction;
		}

		[Fact]
		public void ARaidFromTheEventDriverIsFoughtToItsEndAndItsDeadLieAsCorpses()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			var sect = map.Things.GetPlayerActiveNpcs().ToList();
			// the days pass until the event driver sends the sect its enemies, in from the map's side
			List<Npc> raiders = null;
			// Time runs in steps of 5 for up to 3000. On failure the message gives the day
			// reached.
			Assert.True(Game.RunUntil(() =>
			{
				CloseTalks();
				raiders = map.Things.GetActiveNpcs().Where(n => n.Camp == g_emFightCamp.Enemy).ToList();
				return raiders.Count > 0;
			}, 3000, 5f), "day " + World.Instance.DayCount);
			Assert.All(raiders, r => Assert.True(r.FightBody.IsAttacker && !r.IsPlayerThing));
			// the sect's people have ling to shield them
			sect.ForEach(n => n.AddLing(1000f));

			// the raiders come for the sect's people, who strike back, until the raiders are down
			Assert.True(Game.RunUntil(() =>
			{
				CloseTalks();
				return raiders.All(Out);
			}, 4000), string.Join(",", raiders.Select(r => r.HealthState + "/" + r.IsDeath + "/" + r.JobEngine.CurJob)));
			// Every raider must have been hit, so none counts as out without being fought.
			Assert.All(raiders, r => Assert.NotEqual(0, r.FightBody.LastHit));
			// An NPC whose FightBody is null counts as not fighting.
			Assert.True(Game.RunUntil(() => raiders.Concat(sect).All(n => n.FightBody == null || !n.FightBody.IsFighting), 10));

			// a raider still lying down is finished by the player's attack order (JobKill), even by one who slacks (怠工) in low
			// spirits after the days of waiting; the dead lie as corpses
			foreach (Npc downed in raiders.Where(r => r.IsValid && !r.IsDeath))
			{
				OrderAttack(sect.First(n => n.CanDoAction), downed);
				Assert.True(Game.RunUntil(() => { CloseTalks(); return downed.IsDeath; }, 200));
			}
			Assert.Contains(raiders, r => r.IsDeath);
			// Each raider must be either gone from the map or a corpse lying on the ground.
			Assert.True(Game.RunUntil(() => raiders.All(r => !r.IsValid || (r.IsCorpse && r.AtG)), 10));
			Assert.Empty(Host.Exceptions);
		}
	}
}
