/*
 * Tracks a practice reserve that starts at 200 within a 0 to 9999 range and refills only while the
 * NPC sleeps. Every 10 units consumed raise the NpcLingMaxValue property. Level 3, below 1, adds a
 * scarcity mood.
 */
using System;

namespace XiaWorld
{
	public class PracticeNeed : NeedBase
	{
		public PracticeNeed(Npc n) : base(g_emNeedType.Practice, n)
		{
			this.NeedDef = n.map.Biomedef.Needs.Rest;
			this.Value = 200f;
			// The Range is set after Value is assigned, and the setter does not clamp, so the 200
			// is stored as is.
			this.Range.x = 0f;
			this.Range.y = 9999f;
		}

		public override int GetLevel()
		{
			if (this.RealValue >= 30f)
			{
				return 1;
			}
			if (this.RealValue >= 1f)
			{
				return 2;
			}
			return 3;
		}

		protected override float GetSubValue()
		{
			if (!this.npc.IsSleeping)
			{
				return 0f;
			}
			// A negative rate, so Step raises the value while sleeping.
			return -0.01f * this.npc.GetProperty("PracticeFoodRecoveryConstant");
		}

		protected override void OnValueChange(float value, float old)
		{
			if (old > value)
			{
				// Decreases accumulate across calls. A single 25-unit drop leaves offset 15 after
				// one modifier, and the remainder fires on a later decrease.
				this.offset += old - value;
				float num = 10f;
				if (this.offset >= num)
				{
					this.offset -= num;
					this.npc.PropertyMgr.ModifierProperty("NpcLingMaxValue", 0f, 0f, 0.1f * this.npc.GetProperty("DeepPracticeSpeedSpecialCoefficient"), 0f);
				}
			}
			if (value < 0f)
			{
				// Direct field write: ChangeValue has no lower clamp, so negatives are zeroed here
				// without callbacks.
				this.m_fValue = 0f;
			}
		}

		protected override void OnLevelChange(int level, int old)
		{
			Command command = this.npc.AddCommandIfNotExist("PracticeFood", new object[0]);
			command.WorkParam0 = level;
			if (level == 3)
			{
				this.npc.AddMood("Mood_PracticeFoodScanty", string.Empty);
				return;
			}
			this.npc.PropertyMgr.MoodData.RemoveMoodByGroup("Mood_PracticeFoodScanty");
		}

		private BiomeNeedData NeedDef;

		private float offset;
	}
}
