/*
 * Models a disciple's mind state as a need whose level, from 0 to 7, is read from the stored value
 * plus the NPC's MindStateBaseValue property. GetSubValue derives the per-update change from that
 * level, the NPC's practice behaviour kind and its mood properties. OnLevelChange and
 * OnValueChange react to threshold crossings with tutorial progress, player messages and a help
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class MindStateNeed : NeedBase
	{
		public MindStateNeed(Npc n) : base(g_emNeedType.MindState, n)
		{
			this.Value = 60f;
			this.Range.x = 0f;
		}

		public override float RealValue
		{
			get
			{
				return this.Value + this.npc.GetProperty("MindStateBaseValue");
			}
		}

		protected override float GetSubValue()
		{
			if (this.npc.Rank != g_emNpcRank.Disciple)
			{
				return 0f;
			}
			if (this.npc.IsSleeping)
			{
				return 0f;
			}
			int level = this.GetLevel();
			// The level picks the row and the practice behaviour kind picks the column, scaled by
			// the NPC's speed coefficient.
			float num = GameDefine.MindStateChangeSpeeds[level][(int)this.npc.PropertyMgr.Practice.BehaviourKind] * this.npc.GetProperty("SpeedOfMindStateCoefficient");
			if (num > 0f)
			{
				// Mood boosts a positive rate fully but may cut a non-positive rate by at most
				// 25%: with mood 0.4, 2 becomes 2.8 while -2 becomes -1.5.
				num *= 1f + this.npc.GetProperty(GameEventMgr.Instance.GetCurDriver().MindStateMoods);
			}
			else
			{
				num *= 1f - Mathf.Min(0.25f, this.npc.GetProperty(GameEventMgr.Instance.GetCurDriver().MindStateMoods));
			}
			// The sign is flipped before returning.
			return -num;
		}

		public override int GetLevel()
		{
			// Levels use RealValue, not Value; for example RealValue 72 gives level 4, and a
			// negative RealValue gives level 0.
			if (this.RealValue >= 100f)
			{
				return 7;
			}
			if (this.RealValue >= 95f && this.RealValue < 100f)
			{
				return 6;
			}
			if (this.RealValue >= 85f && this.RealValue < 95f)
			{
				return 5;
			}
			if (this.RealValue >= 70f && this.RealValue < 85f)
			{
				return 4;
			}
			if (this.RealValue >= 50f && this.RealValue < 70f)
			{
				return 3;
			}
			if (this.RealValue >= 30f && this.RealValue < 50f)
			{
				return 2;
			}
			if (this.RealValue >= 0f && this.RealValue < 30f)
			{
				return 1;
			}
			return 0;
		}

		protected override void OnLevelChange(int level, int old)
		{
			if (this.npc.Rank != g_emNpcRank.Disciple)
			{
				return;
			}
			if (World.Instance.NewBee && this.npc.IsPlayerThing && !this.npc.IsVistor && level >= 4)
			{
				TeachMgr.Instance.FinishTask(21);
			}
			// Message 22 is added when the level falls to 2 or below and removed once it rises
			// above 2 again.
			if (old > level && level <= 2 && this.npc.IsPlayerThing && !this.npc.IsVistor)
			{
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.AddMsg(6, this.npc, null, 0, true, false);
					return;
				}
				MessageMgr.Instance.AddMessage(22, new List<Thing>
				{
					this.npc
				}, null, -1, 0, 0);
				return;
			}
			else
			{
				if (old < level && level > 2 && this.npc.IsPlayerThing && !this.npc.IsVistor)
				{
					MessageMgr.Instance.RemoveMessage(22, new List<Thing>
					{
						this.npc
					});
					return;
				}
				return;
			}
		}

		protected override void OnValueChange(float value, float old)
		{
			if (this.npc.IsPlayerThing && value < 50f && old >= 50f)
			{
				UILogicMgr.Instance.ShowMiniHelp(31, true);
			}
		}
	}
}
