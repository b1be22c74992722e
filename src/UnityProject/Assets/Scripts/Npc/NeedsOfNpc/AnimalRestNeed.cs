/*
 * Animal version of the rest need: it drains a rest value at biome-defined rates per level and
 * keeps a TakeRest command updated. Unlike RestNeed, it applies no property multiplier and no
 * moods or messages, and it keeps draining below 0.
 */
using UnityEngine;

namespace XiaWorld
{
	public class AnimalRestNeed : RestNeed
	{
		public AnimalRestNeed(Npc n) : base(n)
		{
			this.NeedDef = n.map.Biomedef.Needs.Rest;
			this.Value = 100f;
		}

		protected override float GetSubValue()
		{
			// No drain while asleep, with a broken neck, under the no-need flag or in a coma;
			// recovery is not done here.
			if (this.npc.IsSleeping || this.npc.IsBrokenNeck || this.npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
			{
				return 0f;
			}
			if (this.npc.CheckHealthState(g_emNpcHealthState.Coma))
			{
				return 0f;
			}
			int level = base.GetLevel();
			float num = this.NeedDef.SubSpeed[level - 1];
			// Downed or dying triples the rate, e.g. an entry of 0.2 becomes 0.6.
			if (this.npc.CheckHealthState(g_emNpcHealthState.Downed) || this.npc.CheckHealthState(g_emNpcHealthState.Dying))
			{
				num *= 3f;
			}
			return num;
		}

		protected override void OnLevelChange(int level, int old)
		{
			Command command = this.npc.AddCommandIfNotExist("TakeRest", new object[0]);
			// The level is written to the command on every level change, without the comparison
			// FoodNeed makes.
			command.WorkParam0 = level;
			if (level >= 2 && level == 4 && this.npc.JobEngine.CurJob != null && this.npc.JobEngine.CurJob.CMD != command)
			{
				this.npc.JobEngine.InterruptJob("TakeRest", true);
				return;
			}
		}

		private BiomeNeedData NeedDef;
	}
}
