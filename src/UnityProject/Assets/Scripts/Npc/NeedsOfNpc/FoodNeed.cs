/*
 * Tracks a colonist's food value. It may be raised up to 160 by ChangeValue, and above 100 it
 * drains twenty times faster. Level changes refresh an EatFood command, swap the Hungry moods and
 * may interrupt the current job. Reaching level 4 notifies the player about player-owned NPCs. At
 * -4 or below, damage is applied and the value is reset to 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class FoodNeed : NeedBase
	{
		public FoodNeed(Npc n) : base(g_emNeedType.Food, n)
		{
			this.NeedDef = n.map.Biomedef.Needs.Food;
			// Raises the cap over NeedBase's 100. ChangeValue and Step clamp to this, which allows
			// overfeeding.
			this.Range.y = 160f;
		}

		protected override float GetSubValue()
		{
			if (this.npc.IsBrokenNeck || this.npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED))
			{
				return 0f;
			}
			int level = base.GetLevel();
			// The biome rate for the level is scaled by the NPC's NutritionConsumeConstant
			// property.
			float num = this.NeedDef.SubSpeed[level - 1] * this.npc.GetProperty("NutritionConsumeConstant");
			if (this.npc.IsSleeping)
			{
				num *= 0.33f;
			}
			if (this.Value > 100f)
			{
				// At 120 with a scaled rate of 0.1, the drain becomes 2 per unit of dt until the
				// value is back at 100.
				num *= 20f;
			}
			return num;
		}

		protected override void OnLevelChange(int level, int old)
		{
			Command command = this.npc.AddCommandIfNotExist("EatFood", new object[0]);
			// Only a changed level rewrites the command parameter and calls RefushCreateTime.
			if (command.WorkParam == null || (int)command.WorkParam != level)
			{
				command.WorkParam0 = level;
				command.RefushCreateTime(0f);
			}
			// Unlike AnimalFoodNeed, starvation never interrupts a fight.
			if (level >= 2 && level == 4 && this.npc.JobEngine.CurJob != null && this.npc.JobEngine.CurJob.CMD != command && (this.npc.FightBody == null || !this.npc.FightBody.IsFighting))
			{
				this.npc.JobEngine.InterruptJob("EatFood", true);
				command.DebugFix(this.npc);
			}
			if (level == 2)
			{
				this.npc.AddMood("Hungry3", string.Empty);
			}
			else if (level == 3)
			{
				this.npc.AddMood("Hungry2", string.Empty);
			}
			else if (level == 4)
			{
				this.npc.AddMood("Hungry1", string.Empty);
			}
			else
			{
				// Level 1 clears the whole Hungry group; levels 2 to 4 each add their own mood.
				this.npc.PropertyMgr.MoodData.RemoveMoodByGroup("Hungry");
			}
			// This fires only when the level rises to 4. UseOldMessage picks between the MsgMgr
			// and MessageMgr paths.
			if (this.npc.IsPlayerThing && old < level && level >= 4)
			{
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.AddMsg(4, this.npc, null, 0, true, false);
					return;
				}
				MessageMgr.Instance.AddMessage(46, new List<Thing>
				{
					this.npc
				}, null, -1, 0, 0);
			}
		}

		protected override void OnValueChange(float value, float old)
		{
			if (value <= -4f)
			{
				// While fighting, the damage, the EatFood command and the job lock are skipped,
				// but the value is still reset to 0.
				if ((this.npc.FightBody == null || !this.npc.FightBody.IsFighting) && !string.IsNullOrEmpty(this.NeedDef.Damage))
				{
					this.npc.PropertyMgr.BodyData.AddDamage("TheWholeBody", this.NeedDef.Damage, 1f, true, false, 0f, 0f);
					Command command = this.npc.AddCommandIfNotExist("EatFood", new object[0]);
					command.m_cLock.FixNpcJobLock("JobFeedHim");
				}
				this.m_fValue = 0f;
			}
		}

		private BiomeNeedData NeedDef;
	}
}
