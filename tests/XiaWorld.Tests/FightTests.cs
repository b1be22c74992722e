/*
 * Each test starts a new game, spawns enemies through Map.AddEnemyAtSide and drives fights with
 * the first player disciple, then advances the game with Game.RunUntil, whose result is asserted
 * true when a condition must be reached within the given bound and false when it must never hold
 * during it. EnemyEnters, Attack and Fallen are shared by the tests: spawning, the player's attack
 * order, and the test for a fighter who is out. Most tests end by asserting Host.Exceptions is
 * empty, so no exception may escape the game loop while the fight runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using XiaWorld.Fight;

namespace XiaWorld.Tests
{
	public class FightTests
	{
		// an enemy comes in from the map's side as the attack events bring it (Map.AddEnemyAtSide)
		private static Npc EnemyEnters(Map map, int level = 0)
		{
			// ToList copies the active NPCs before the spawn so the newcomer can be told apart
			// afterwards.
			var before = map.Things.GetActiveNpcs().ToList();
			Assert.True(map.AddEnemyAtSide("Human", g_emThingDir.Left, level, g_emNpcRichLable.Normal, 60, 100, 1));
			// Single fails unless exactly one new active NPC appeared, so the spawn must add one
			// enemy and nothing else may enter at the same moment.
			Npc enemy = map.Things.GetActiveNpcs().Single(n => !before.Contains(n));
			Assert.Equal(g_emFightCamp.Enemy, enemy.Camp);
			return enemy;
		}

		// the player's attack command on an enemy that can act (UILogicMode_IndividualCommand, Attack)
		private static void Attack(Npc npc, Npc target)
		{
			// RunAway is cleared here, while the retreat test sets it to 180, so an attacker given
			// this order does not flee.
			npc.FightBody.RunAway = 0;
			npc.FightWith(target);
			npc.FightBody.AutoNext = true;
		}

		private static bool Fallen(Npc npc)
		{
			// Any health state other than Normal counts, so a Downed fighter is out as well as a
			// dead one.
			return npc.IsDeath || npc.HealthState != g_emNpcHealthState.Normal;
		}

		[Fact]
		public void DiscipleAndEnemyFightHandToHandUntilOneFallsAndItStopsFighting()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc disciple = map.Things.GetPlayerActiveNpcs()[0];
			Npc enemy = EnemyEnters(map);

			Attack(disciple, enemy);
			// The enemy is also set on the disciple, so both engage at once instead of the enemy's
			// own jobs deciding.
			enemy.FightWith(disciple);
			Assert.True(disciple.JobEngine.IsInJob("JobFight"));
			// they close in and trade blows: the wounds land on their bodies through the damage packs
			Assert.True(Game.RunUntil(() => Fallen(disciple) || Fallen(enemy), 2400), "nobody fell: " + disciple.PropertyMgr.BodyData.HealthValue + " / " + enemy.PropertyMgr.BodyData.HealthValue);
			Assert.NotEmpty(disciple.PropertyMgr.BodyData.DamageParts);
			Assert.NotEmpty(enemy.PropertyMgr.BodyData.DamageParts);
			// If both fell, the disciple is taken as the loser.
			Npc loser = Fallen(disciple) ? disciple : enemy;
			Assert.True(Game.RunUntil(() => !loser.FightBody.IsFighting && !loser.JobEngine.IsInJob("JobFight"), 20));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AnEnemyCastsItsSkillWhenReadyTheMissileFliesAndHitsAndTheSkillCoolsDown()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc disciple = map.Things.GetPlayerActiveNpcs()[0];
			Npc enemy = EnemyEnters(map, 2);
			enemy.AddLing(1000f);
			float ling = enemy.LingV;
			// At least 60 ling is needed, since the cast below must be paid for; with 100 ling the
			// check at the next step expects 80.
			Assert.True(ling >= 60f);
			enemy.FightBody.AddSkill("Skill_JinBullet", false);
			enemy.FightWith(disciple);

			// the skill is sung (ling paid, cooldown starts), then the missile flies to the target and hits
			Assert.True(Game.RunUntil(() => enemy.LingV < ling, 10));
			// Precision 1 compares to one decimal place, so the cast cost is exactly 20.
			Assert.Equal(ling - 20f, enemy.LingV, 1);
			// The ling is paid before the missile lands, so at this point the disciple is still
			// unwounded.
			Assert.Empty(disciple.PropertyMgr.BodyData.DamageParts);
			Assert.True(Game.RunUntil(() => disciple.FightBody.LastHit == enemy.ID, 20));
			// cooling down (60 s): it fights on without a second cast (the struck disciple strikes back at its ling shield)
			float cast = enemy.FightBody.Skills["Skill_JinBullet"];
			Assert.False(Game.RunUntil(() => enemy.FightBody.Skills["Skill_JinBullet"] != cast, 20));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADiscipleWhoDiesInAFightLeavesHisBodyAndTheEnemyLeavesHim()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc disciple = map.Things.GetPlayerActiveNpcs()[0];
			Npc enemy = EnemyEnters(map);
			Attack(disciple, enemy);
			enemy.FightWith(disciple);
			// Waiting for melee range makes the death happen in the middle of the fight.
			Assert.True(Game.RunUntil(() => Vector3.Distance(disciple.ViewPos, enemy.ViewPos) <= FightBody.MELEE_RANGE, 200));
			Vector3 pos = disciple.Pos;

			// Kill skips the wound system so the death is immediate and the test does not depend
			// on damage rolls.
			disciple.PropertyMgr.BodyData.Kill("test");
			Host.Frame(0.5f);
			Assert.True(disciple.IsDeath);
			Assert.False(disciple.FightBody.IsFighting);
			// The dead disciple leaves the player's active list while staying on the map, as the
			// next checks show.
			Assert.DoesNotContain(disciple, map.Things.GetPlayerActiveNpcs());
			// the body stays where he fell; the enemy leaves him (a raider, it goes for the next of the sect)
			Assert.True(disciple.IsValid && disciple.AtG);
			Assert.Equal(pos, disciple.Pos);
			Assert.True(Game.RunUntil(() => enemy.FightBody.Target != disciple, 10));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WhenItsEnemyFallsADiscipleLooksForTheNextEnemyButNeverTurnsOnItsFellows()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			var disciples = map.Things.GetPlayerActiveNpcs();
			Npc disciple = disciples[0];
			Npc enemy = EnemyEnters(map);
			// the enemy is brought among the disciples
			enemy.JobEngine.ClearJob();
			enemy.SetPostion(map.GetWalkableAround(disciple.Key, 2), false);
			// A second disciple is put within three cells so a fellow stands near enough to be
			// picked as a target by mistake.
			disciples[1].SetPostion(map.GetWalkableAround(disciple.Key, 3), false);
			Attack(disciple, enemy);
			// Only the disciple is ordered to fight; the first wound on the enemy shows blows are
			// landing.
			Assert.True(Game.RunUntil(() => enemy.PropertyMgr.BodyData.DamageParts.Count > 0, 40));

			enemy.PropertyMgr.BodyData.Kill("test");
			Assert.True(Game.RunUntil(() => !disciple.FightBody.IsFighting, 10));
			Assert.Null(disciple.FightBody.Target);
			// This proves the fellow was inside the warning range, so the absence of a fight below
			// is not just distance.
			Assert.True(Vector3.Distance(disciples[1].ViewPos, disciple.ViewPos) <= disciple.FightBody.WarningRange);
			// A predicate that is never true runs the whole budget of 20.
			Game.RunUntil(() => false, 20);
			Assert.False(disciple.FightBody.IsFighting);
			Assert.All(disciples.Where(n => n != disciple), n => Assert.NotEqual(disciple.ID, n.FightBody.LastHit));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADisciplesAttackOrderOnADownedFellowFightsOnUntilHeIsDead()
		{
			Game.NewGame();
			Npc disciple = Game.MakeDisciple(0);
			Npc downed = World.Instance.map.Things.GetPlayerActiveNpcs()[1];
			// Two 0.95 cuts to both legs bring the fellow to Downed without killing him.
			downed.PropertyMgr.BodyData.AddDamage("LeftLeg", "Cut", 0.95f);
			downed.PropertyMgr.BodyData.AddDamage("RightLeg", "Cut", 0.95f);
			Assert.True(Game.RunUntil(() => downed.CheckHealthState(g_emNpcHealthState.Downed), 2));
			// the disciple clicked on the map, the attack button of his panel, the downed man clicked, the warning confirmed
			Game.ClickMap(disciple.view.transform.position);
			Game.ClickClosingTips("Wnd_GameMain/thinginfo/atk");
			Game.ClickMap(downed.view.transform.position);
			Game.Click("Wnd_Message/n30");
			Assert.True(disciple.FightBody.IsFighting);
			// RunClosingTalks keeps closing talks that appear, which could otherwise block the run
			// until the death.
			Assert.True(Game.RunClosingTalks(() => downed.IsDeath, 400));
			Assert.True(Game.RunUntil(() => !disciple.FightBody.IsFighting, 10));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ASkillHitTakesTheTargetsLingShieldFirstAndWoundsOnlyWhenThereIsNone()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc disciple = map.Things.GetPlayerActiveNpcs()[0];
			FightSkillDef skill = FightMgr.Instance.GetSkillDef("Skill_JinBullet");
			Npc shielded = EnemyEnters(map, 2);
			shielded.AddLing(1000f);
			float ling = shielded.LingV;
			Npc bare = EnemyEnters(map);
			// A level 0 spawn holds no ling, so hits on it go straight to the body.
			Assert.Equal(0f, bare.LingV);

			// Hit is called directly, with no cast, cooldown or missile flight, to test only how
			// the damage is applied.
			ToilSkillCast.Hit(disciple, skill, shielded.ViewPos, shielded, null);
			// The shield takes exactly the skill's Value, and the body stays at full health of 1.
			Assert.Equal(ling - skill.Value, shielded.LingV, 1);
			Assert.Empty(shielded.PropertyMgr.BodyData.DamageParts);
			Assert.Equal(1f, shielded.PropertyMgr.BodyData.HealthValue);
			// a hit may miss the body (the damage packs' chance), a few do not
			for (int i = 0; i < 5; i++)
				ToilSkillCast.Hit(disciple, skill, bare.ViewPos, bare, null);
			Assert.True(bare.PropertyMgr.BodyData.HealthValue < 1f);
		}

		[Fact]
		public void AModifierChangesItsPropertyWhileItLastsAndIsRemovedWhenItEnds()
		{
			Game.NewGame();
			Npc disciple = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			// The starting modifier must expire first, otherwise the baseline speed would already
			// include it.
			Assert.True(Game.RunUntil(() => disciple.PropertyMgr.FindModifier("Character_Initialization") == null, 400, 5f));
			float speed = disciple.GetProperty("MoveSpeed");

			disciple.AddModifier("Character_Initialization");
			Assert.NotNull(disciple.PropertyMgr.FindModifier("Character_Initialization"));
			Assert.Equal(speed + 0.5f, disciple.GetProperty("MoveSpeed"), 3);
			// it lasts 1800 s
			Assert.False(Game.RunUntil(() => disciple.PropertyMgr.FindModifier("Character_Initialization") == null, 170, 10f));
			Assert.True(Game.RunUntil(() => disciple.PropertyMgr.FindModifier("Character_Initialization") == null, 60, 10f));
			Assert.Equal(speed, disciple.GetProperty("MoveSpeed"), 3);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WoundsHealOverTimeAndTreatedOnesFaster()
		{
			Game.NewGame();
			Npc disciple = World.Instance.map.Things.GetPlayerActiveNpcs()[0];
			NpcBodyData body = disciple.PropertyMgr.BodyData;
			var untreated = body.AddDamage("LeftArm", "Cut", 0.5f);
			// The extra arguments give the second wound the treated state; the test only relies on
			// it healing faster.
			var treated = body.AddDamage("RightArm", "Cut", 0.5f, false, false, 1f, 600f);
			Assert.True(body.HealthValue < 1f);

			Game.RunUntil(() => false, 60, 5f);
			// From 0.5, some healing must have happened but the wound must not be gone after 60
			// steps of 5.
			Assert.InRange(untreated.Progress, 0.01f, 0.49f);
			Assert.True(treated.Progress < untreated.Progress);
			// healed out, the wound is gone
			Assert.True(Game.RunUntil(() => body.DamageParts.Count == 0, 200, 10f));
			Assert.Equal(1f, body.HealthValue);
		}

		[Fact]
		public void AFabaoMadeFromAnItemIsHeldDrawsItsOwnersLingAndIsFlungAtWhomTheOwnerFights()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc disciple = map.Things.GetPlayerActiveNpcs()[0];
			Npc owner = EnemyEnters(map, 2);
			owner.AddLing(1000f);
			// The wood is created on the owner's own cell, as the source item for the fabao.
			ItemThing wood = ThingMgr.Instance.AddItemThing(owner.Key, "Item_Wood", map);
			ItemThing fabao = ThingMgr.Instance.AddFaBao(wood, g_emItemLable.FightFabao);
			Assert.True(fabao.IsFaBao);
			owner.Equip.EquipItem(fabao, g_emEquipType.AtkFabao);
			Assert.Same(fabao, owner.GetEquip(g_emEquipType.AtkFabao));
			float ling = owner.LingV;
			// The equipped fabao fills with ling, and the next check shows it came out of the
			// owner.
			Assert.True(Game.RunUntil(() => fabao.LingV > 0f, 20));
			Assert.True(owner.LingV < ling);

			owner.FightWith(disciple);
			// the fabao flies from its owner to the disciple and hurts him from afar (the wound it leaves is a roll of its damages)
			NpcBodyData body = disciple.PropertyMgr.BodyData;
			Assert.True(Game.RunUntil(() => body.HealthValue < 1f || disciple.IsDeath, 200));
			// Still out of melee range when the hit lands, so the wound came from the flung fabao.
			Assert.True(Vector3.Distance(owner.ViewPos, disciple.ViewPos) > FightBody.MELEE_RANGE);
			Assert.Equal(owner.ID, disciple.FightBody.LastHit);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ARetreatingDiscipleRunsAwayAndDoesNotStrikeBack()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc disciple = map.Things.GetPlayerActiveNpcs()[0];
			Npc enemy = EnemyEnters(map);
			Attack(disciple, enemy);
			Assert.True(Game.RunUntil(() => Vector3.Distance(disciple.ViewPos, enemy.ViewPos) <= FightBody.MELEE_RANGE, 200));

			// the retreat button of the NPC panel (Panel_ThingInfo atkleave)
			disciple.FightBody.InterruptFight();
			disciple.FightBody.RunAway = 180f;
			disciple.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, true));
			// The enemy's position at the start of the retreat is the point the distance is
			// measured from.
			Vector3 from = enemy.ViewPos;
			Assert.True(disciple.JobEngine.IsInJob("JobRunAway"));
			Assert.True(Game.RunUntil(() => Vector3.Distance(disciple.ViewPos, from) > 6f, 40));
			Assert.False(disciple.FightBody.IsFighting);
			// struck while it runs, it does not take up the fight again
			enemy.FightWith(disciple);
			// Over 40 steps of being attacked, neither the fighting flag nor the fight job may
			// come back.
			Assert.False(Game.RunUntil(() => disciple.FightBody.IsFighting || disciple.JobEngine.IsInJob("JobFight"), 40));
			Assert.Empty(Host.Exceptions);
		}
	}
}
