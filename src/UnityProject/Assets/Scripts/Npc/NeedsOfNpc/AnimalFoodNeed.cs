/*
 * Tracks an animal's food value, which drains each step at a biome-defined rate. It keeps an
 * EatFood command updated with the current level. It applies biome-defined damage whenever the
 * value reaches -4 and then resets it to 0.
 */
using UnityEngine;

namespace XiaWorld
{
	public class AnimalFoodNeed : NeedBase
	{
		public AnimalFoodNeed(Npc n) : base(g_emNeedType.Food, n)
		{
			this.NeedDef = n.map.Biomedef.Needs.Food;
		}

		protected override float GetSubValue()
		{
			if (this.npc.IsBrokenNeck || this.npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
			{
				return 0f;
			}
			int level = base.GetLevel();
			// SubSpeed is indexed by level minus one, so levels 1 to 4 read entries 0 to 3.
			// Sleeping cuts the rate to a third: an entry of 0.3 becomes 0.099.
			float num = this.NeedDef.SubSpeed[level - 1];
			if (this.npc.IsSleeping)
			{
				num *= 0.33f;
			}
			return num;
		}

		protected override void OnLevelChange(int level, int old)
		{
			Command command = this.npc.AddCommandIfNotExist("EatFood", new object[0]);
			if (command.WorkParam == null || (int)command.WorkParam != level)
			{
				command.WorkParam0 = level;
				command.RefushCreateTime(0f);
			}
			// Only the lowest level, 4, interrupts a job, and only when the running job is not
			// this EatFood command.
			if (level >= 2 && level == 4 && this.npc.JobEngine.CurJob != null && this.npc.JobEngine.CurJob.CMD != command)
			{
				this.npc.JobEngine.InterruptJob("EatFood", true);
				return;
			}
		}

		protected override void OnValueChange(float value, float old)
		{
			if (value <= -4f)
			{
				if (!string.IsNullOrEmpty(this.NeedDef.Damage))
				{
					this.npc.PropertyMgr.BodyData.AddDamage("TheWholeBody", this.NeedDef.Damage, 1f, true, false, 0f, 0f);
				}
				// Writing the field instead of Value fires no callbacks. Draining restarts from 0,
				// so the damage repeats each time the value falls back to -4.
				this.m_fValue = 0f;
			}
		}

		private BiomeNeedData NeedDef;
	}
}
