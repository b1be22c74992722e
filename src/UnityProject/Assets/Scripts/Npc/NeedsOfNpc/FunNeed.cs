/*
 * Tracks entertainment. It starts at 100 and drains only while the NPC is awake and not dying or
 * in a coma. It uses three levels and, on value changes, adds one of six Entertainment moods by
 * value band. Level 3 interrupts a job outside combat and notifies the player about player-owned
 * NPCs.
 */
using System.Collections.Generic;

namespace XiaWorld
{
	public class FunNeed : NeedBase
	{
		public FunNeed(Npc n) : base(g_emNeedType.Fun, n)
		{
			this.NeedDef = n.map.Biomedef.Needs.Fun;
			this.Value = 100f;
		}

		protected override float GetSubValue()
		{
			if (this.npc.IsSleeping || this.npc.IsBrokenNeck || this.npc.CheckHealthState(g_emNpcHealthState.Dying) || this.npc.CheckHealthState(g_emNpcHealthState.Coma) || this.npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
			{
				return 0f;
			}
			// Drain stops once the value is at or below 0. A single step can still overshoot
			// slightly below 0, for example 0.05 minus 0.1.
			if (this.RealValue <= 0f)
			{
				return 0f;
			}
			int level = base.GetLevel();
			// The base GetLevel is used here on purpose, so SubSpeed is read with four-band
			// indices even though this class overrides GetLevel with three bands.
			return this.NeedDef.SubSpeed[level - 1] * this.npc.GetProperty("HappyConsumeConstant");
		}

		public override int GetLevel()
		{
			// There are three bands: 30 and above is level 1, 0.01 up to 30 is level 2, and
			// anything lower is level 3.
			if (this.RealValue >= 30f)
			{
				return 1;
			}
			if (this.RealValue >= 0.01f && this.RealValue < 30f)
			{
				return 2;
			}
			return 3;
		}

		protected override void OnValueChange(float value, float old)
		{
			// Moods update only when the truncated integer part changes. 45.9 to 45.2 does
			// nothing, while 45.2 to 44.9 runs the bands.
			if ((int)value == (int)old)
			{
				return;
			}
			// Negative values match none of the bands below, so no mood is added for them.
			if (value >= 0f && value < 0.01)
			{
				this.npc.AddMood("Entertainment1", string.Empty);
				return;
			}
			if (value >= 0.01 && value < 30f)
			{
				this.npc.AddMood("Entertainment2", string.Empty);
				return;
			}
			if (value >= 30f && value < 50f)
			{
				this.npc.AddMood("Entertainment3", string.Empty);
				return;
			}
			if (value >= 50f && value < 70f)
			{
				this.npc.AddMood("Entertainment4", string.Empty);
				return;
			}
			if (value >= 70f && value < 90f)
			{
				this.npc.AddMood("Entertainment5", string.Empty);
				return;
			}
			if (value >= 90f)
			{
				this.npc.AddMood("Entertainment6", string.Empty);
			}
		}

		protected override void OnLevelChange(int level, int old)
		{
			Command command = this.npc.AddCommandIfNotExist("GetFun", new object[0]);
			command.WorkParam0 = level;
			if (level >= 2 && level == 3 && this.npc.JobEngine.CurJob != null && this.npc.JobEngine.CurJob.CMD != command && (this.npc.FightBody == null || !this.npc.FightBody.IsFighting))
			{
				this.npc.JobEngine.InterruptJob("GetFun", true);
			}
			// This fires only when the level rises to 3; the first branch posts message 5 and the
			// second posts message 48.
			if (old < level && level == 3 && this.npc.IsPlayerThing)
			{
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.AddMsg(5, this.npc, null, 0, true, false);
					return;
				}
				MessageMgr.Instance.AddMessage(48, new List<Thing>
				{
					this.npc
				}, null, -1, 0, 0);
			}
		}

		private BiomeNeedData NeedDef;
	}
}
