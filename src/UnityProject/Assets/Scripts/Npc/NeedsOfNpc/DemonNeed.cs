/*
 * Models demonic pressure on a disciple that rises while their mood is low. Each rise within a
 * nonzero level may randomly start an IamDemon command. The level here has its own 0 to 3 bands,
 * and the value starts at 0.
 */
namespace XiaWorld
{
	public class DemonNeed : NeedBase
	{
		public DemonNeed(Npc n) : base(g_emNeedType.Demons, n)
		{
			this.Value = 0f;
		}

		public override int GetLevel()
		{
			// Below 30 the level is 0, and OnValueChange never rolls at level 0.
			if (this.RealValue >= 30f && this.RealValue < 50f)
			{
				return 1;
			}
			if (this.RealValue >= 50f && this.RealValue < 80f)
			{
				return 2;
			}
			if (this.RealValue >= 80f)
			{
				return 3;
			}
			return 0;
		}

		protected override float GetSubValue()
		{
			if (this.npc.Rank != g_emNpcRank.Disciple)
			{
				return 0f;
			}
			if (this.npc.PropertyMgr.MoodData.RealMoodValue < 30f)
			{
				// The rate is negative, so Step raises the value. The amount is scaled by the
				// MindState level looked up in GameDefine.MindState2Demon.
				return -0.01f * GameDefine.MindState2Demon[this.npc.Needs.GetNeedLevel(g_emNeedType.MindState)];
			}
			return 0f;
		}

		protected override void OnLevelChange(int level, int old)
		{
		}

		protected override void OnValueChange(float value, float old)
		{
			// NeedBase's constructor assigns 100 over the initial 0, which reaches here as value
			// 100 and old 0. This check keeps that assignment from rolling.
			if (WorldMgr.Instance.IsLoading || (value == 100f && old == 0f))
			{
				return;
			}
			if (value <= old || this.Level <= 0)
			{
				return;
			}
			float num = value - old;
			// The rate grows with the square of the rise plus a small term from the current value.
			// At value 60 rising by 0.5: (0.25 + 0.02) / 100 = 0.0027.
			float num2 = (num * num + this.Value / 3000f) / 100f;
			if (World.RandomRate(num2) && !this.npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NoDemon))
			{
				Command command = this.npc.CheckCommandSingle("IamDemon", false);
				if (command == null)
				{
					this.npc.JobEngine.InterruptJob("IamDemon", true);
					command = this.npc.AddCommandIfNotExist("IamDemon", new object[0]);
					// Halving re-enters the setter as a decrease, which returns early above. It
					// also recomputes Level, so 60 becomes 30 and WorkParam0 receives level 1.
					this.Value /= 2f;
				}
				command.WorkParam0 = this.Level;
				if (this.npc.IsPlayerThing && !this.npc.IsVistor)
				{
					GameWatch.Instance.Achievement.UnLockAchievement(2017);
					UILogicMgr.Instance.ShowMiniHelp(32, true);
				}
			}
		}
	}
}
