/*
 * Tracks fatigue. It drains while awake at a biome rate per level, tripled when downed or dying
 * and scaled by FatigueConsumeConstant, and stops at 0. Level changes refresh a TakeRest command,
 * swap the Fatigue moods, may interrupt a job outside combat and notify the player when the need
 * hits level 4.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class RestNeed : NeedBase
	{
		public RestNeed(Npc n) : base(g_emNeedType.Rest, n)
		{
			this.NeedDef = n.map.Biomedef.Needs.Rest;
			this.Value = 100f;
		}

		protected override float GetSubValue()
		{
			if (this.npc.IsSleeping || this.npc.IsBrokenNeck || this.npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
			{
				return 0f;
			}
			// Drain stops at 0, so only a single step can overshoot below it.
			if (this.RealValue <= 0f)
			{
				return 0f;
			}
			if (this.npc.CheckHealthState(g_emNpcHealthState.Coma))
			{
				return 0f;
			}
			int level = base.GetLevel();
			float num = this.NeedDef.SubSpeed[level - 1];
			if (this.npc.CheckHealthState(g_emNpcHealthState.Downed) || this.npc.CheckHealthState(g_emNpcHealthState.Dying))
			{
				num *= 3f;
			}
			// The rate is tripled, then scaled: 0.2 downed becomes 0.6, then 0.9 with a constant
			// of 1.5.
			num *= this.npc.GetProperty("FatigueConsumeConstant");
			return num;
		}

		protected override void OnLevelChange(int level, int old)
		{
			Command command = this.npc.AddCommandIfNotExist("TakeRest", new object[0]);
			command.WorkParam0 = level;
			// Only level 4 interrupts, and never while the NPC is fighting.
			if (level >= 2 && level == 4 && this.npc.JobEngine.CurJob != null && this.npc.JobEngine.CurJob.CMD != command && (this.npc.FightBody == null || !this.npc.FightBody.IsFighting))
			{
				this.npc.JobEngine.InterruptJob("TakeRest", true);
				command.DebugFix(this.npc);
			}
			if (level == 2)
			{
				this.npc.AddMood("Fatigue3", string.Empty);
			}
			else if (level == 3)
			{
				this.npc.AddMood("Fatigue2", string.Empty);
			}
			else if (level == 4)
			{
				this.npc.AddMood("Fatigue1", string.Empty);
			}
			else
			{
				// Level 1 clears the whole Fatigue group.
				this.npc.PropertyMgr.MoodData.RemoveMoodByGroup("Fatigue");
			}
			// This fires only when the level rises to 4; the first branch posts message 7 and the
			// second posts message 49.
			if (old < level && level >= 4 && this.npc.IsPlayerThing)
			{
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.AddMsg(7, this.npc, null, 0, true, false);
					return;
				}
				MessageMgr.Instance.AddMessage(49, new List<Thing>
				{
					this.npc
				}, null, -1, 0, 0);
			}
		}

		private BiomeNeedData NeedDef;
	}
}
