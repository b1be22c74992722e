/*
 * Base for an NPC need. It keeps a float value within Range, maps it to an integer level and
 * drains it through Step. Changes are reported to subclasses through OnLevelChange and then
 * OnValueChange, both skipped while the world is loading. Subclasses supply the drain rate via
 * GetSubValue and may override GetLevel and the range.
 */
using System;
using UnityEngine;

namespace XiaWorld
{
	public abstract class NeedBase
	{
		public NeedBase(g_emNeedType type, Npc n)
		{
			this.npc = n;
			this.NeedType = type;
			// This setter call runs subclass overrides before the subclass constructor body, with
			// old value 0 and old level 0, so those overrides see unset subclass fields.
			this.Value = 100f;
			this.Range.x = -100f;
			this.Range.y = 100f;
		}

		public g_emNeedType NeedType { get; private set; }

		public virtual float RealValue
		{
			get
			{
				return this.Value;
			}
		}

		public float Value
		{
			get
			{
				return this.m_fValue;
			}
			protected set
			{
				if (value == this.m_fValue)
				{
					return;
				}
				int level = this.Level;
				float value2 = this.m_fValue;
				this.m_fValue = value;
				// Subclasses that write m_fValue directly in a callback bypass this, and Level
				// stays as computed here.
				this.Level = this.GetLevel();
				if (!WorldMgr.Instance.IsLoading)
				{
					if (this.Level != level)
					{
						this.OnLevelChange(this.Level, level);
					}
					this.OnValueChange(this.m_fValue, value2);
				}
			}
		}

		public int Level { get; protected set; }

		public Npc npc { get; private set; }

		public void ChangeValue(float v)
		{
			// Only the upper bound is enforced here; the lower bound is applied by Step alone.
			if (v > this.Range.y)
			{
				v = this.Range.y;
			}
			this.Value = v;
		}

		/// <summary>
		/// The default four bands: 25 gives level 2, and anything below 0.01, negatives included,
		/// gives level 4.
		/// </summary>
		public virtual int GetLevel()
		{
			if (this.RealValue >= 30f)
			{
				return 1;
			}
			if (this.RealValue >= 20f && this.RealValue < 30f)
			{
				return 2;
			}
			if (this.RealValue >= 0.01f && this.RealValue < 20f)
			{
				return 3;
			}
			return 4;
		}

		protected virtual float GetSubValue()
		{
			return 0f;
		}

		public void Step(float dt)
		{
			// A positive rate lowers the value and a negative one raises it. 50 with rate 0.2 and
			// dt 10 becomes 48.
			float num = this.Value - this.GetSubValue() * dt;
			this.Value = Mathf.Clamp(num, this.Range.x, this.Range.y);
			this.OnStep(dt);
		}

		protected virtual void OnLevelChange(int level, int old)
		{
		}

		protected virtual void OnValueChange(float value, float old)
		{
		}

		protected virtual void OnStep(float dt)
		{
		}

		protected Vector2 Range;

		protected float m_fValue;
	}
}
