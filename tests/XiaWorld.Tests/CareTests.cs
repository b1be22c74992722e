using System.Linq;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	public class CareTests
	{
		[Fact]
		public void AWoundedDiscipleIsTreatedByAnotherWithADrugAndTheWoundHealsFaster()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			var disciples = map.Things.GetPlayerActiveNpcs();
			Npc wounded = disciples[0];
			NpcBodyData body = wounded.PropertyMgr.BodyData;
			var wound = body.AddDamage("LeftArm", "Cut", 0.5f);
			// The herbs lie by the second disciple, not the wounded one, so a fellow has to fetch
			// them; a count below 5 afterwards shows at least one was used.
			ItemThing drug = ThingMgr.Instance.AddItemThing(map.GetWalkableAround(disciples[1].Key, 2), "Item_Herbs", map, 5);

			// the wound leaves a call for treatment; a fellow (a worker, or the teacher who stays with the sect) fetches the drug, comes and treats it
			Assert.True(Game.RunUntil(() => ThingMgr.Instance.NpcList.Any(n => n != wounded && n.JobEngine.IsInJob("JobTreatHim")), 600));
			Assert.True(Game.RunUntil(() => wound.TreatDuration > 0f, 600), "not treated: " + wound.Progress);
			Assert.True(drug.Count < 5);
			Assert.True(wound.Treat > 0f);
			Assert.NotNull(wounded.PropertyMgr.FindModifier("Sys_DrugTime"));
			// treated, it heals faster than by itself
			float p = wound.Progress;
			// The condition is never met, so this just runs the whole span of 60 steps of 1 s.
			Game.RunUntil(() => false, 60, 1f);
			// Progress falls as a wound heals. The treated wound must heal more than 1.2 times its
			// untreated rate: with a HealSpeed of 0.001 it must lose over 0.072 in the 60 s.
			Assert.True(p - wound.Progress > wound.def.HealSpeed * 60f * 1.2f, "healed " + (p - wound.Progress));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADiscipleWhoCannotWalkIsCarriedToABedByAnother()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			var disciples = map.Things.GetPlayerActiveNpcs();
			Npc wounded = disciples[0];
			NpcBodyData body = wounded.PropertyMgr.BodyData;
			BuildingThing bed = ThingMgr.Instance.AddBuildingThing(map.GetWalkableAround(wounded.Key + 8, 2), "Building_Bed", map);
			// Finished at once, so no one has to build the bed before it can take him.
			bed.BuildFinish(false);
			body.AddDamage("LeftLeg", "Cut", 0.95f);
			body.AddDamage("RightLeg", "Cut", 0.95f);
			// Cuts of 0.95 on both legs leave him downed within two steps, and he can no longer
			// act.
			Assert.True(Game.RunUntil(() => wounded.CheckHealthState(g_emNpcHealthState.Downed), 2));
			Assert.False(wounded.CanDoAction);

			Assert.True(Game.RunUntil(() => ThingMgr.Instance.NpcList.Any(n => n != wounded && n.JobEngine.IsInJob("JobCarryToBed")), 200));
			Assert.True(Game.RunUntil(() => wounded.InBuilding == bed, 400));
			Assert.Empty(Host.Exceptions);
		}
	
		[Fact]
		public void ADeadDisciplesBodyIsCarriedToTheGraveChosenForItAndBuried()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			var disciples = map.Things.GetPlayerActiveNpcs();
			Npc dead = disciples[0];
			BuildingThing grave = ThingMgr.Instance.AddBuildingThing(map.GetWalkableAround(dead.Key + 8, 2), "Building_Grave", map);
			// Finished at once, so the grave is ready before the body is.
			grave.BuildFinish(false);
			dead.PropertyMgr.BodyData.Kill("test");
			// a disciple's body lies a while before it becomes a corpse that can be buried
			Assert.True(Game.RunUntil(() => dead.IsCorpse, 80, 5f));

			// the player picks the grave for the body (UILogicMode_IndividualCommand, Bury); a fellow carries it there
			dead.AddCommand("BuryMe", grave);
			Assert.True(Game.RunUntil(() => disciples.Any(n => n != dead && n.JobEngine.IsInJob("JobBuryHim")), 200));
			// The body stops being valid once it is buried. The grave stays, and the order is
			// cleared.
			Assert.True(Game.RunUntil(() => !dead.IsValid, 600));
			Assert.Null(dead.CheckCommandSingle("BuryMe", false));
			Assert.True(grave.IsValid);
			Assert.Empty(Host.Exceptions);
		}
	}
}
