/*
 * Holds one need per need type for an NPC, keyed by the type's integer value. It steps them all,
 * saves and restores their stored values, and answers lookups with defaults for absent types.
 */
using System.Collections.Generic;

namespace XiaWorld
{
	public class NpcNeeds
	{
		public NpcNeeds(Npc npc)
		{
			this.Me = npc;
		}

		public Npc Me { get; private set; }

		public NeedBase GetNeed(g_emNeedType t)
		{
			// The dictionary indexer throws if no need of this type was added.
			return this.m_mapNeeds[(int)t];
		}

		public void GetSaveData(XiaWorld.SaveLoad.SL_Npc data)
		{
			foreach (KeyValuePair<int, NeedBase> keyValuePair in this.m_mapNeeds)
			{
				// The stored Value is saved, not RealValue.
				data.Needs.Add((g_emNeedType)keyValuePair.Key, keyValuePair.Value.Value);
			}
		}

		public void AfterLoad(XiaWorld.SaveLoad.SL_Npc data)
		{
			if (data.Needs == null)
			{
				return;
			}
			foreach (KeyValuePair<g_emNeedType, float> keyValuePair in data.Needs)
			{
				// ChangeValue caps each saved value at the need's upper bound. The callbacks stay
				// silent while the world is loading. A saved type with no registered need makes
				// the indexer throw.
				this.m_mapNeeds[(int)keyValuePair.Key].ChangeValue(keyValuePair.Value);
			}
		}

		public void AddNeed(NeedBase need)
		{
			// A second need of the same type replaces the first.
			this.m_mapNeeds[(int)need.NeedType] = need;
		}

		public float AddNeedValue(g_emNeedType type, float value)
		{
			NeedBase needBase;
			if (!this.m_mapNeeds.TryGetValue((int)type, out needBase))
			{
				return 0f;
			}
			if (value == 0f)
			{
				// Zero skips the setter, so no callbacks fire.
				return needBase.Value;
			}
			// The result is capped at the need's maximum: food at 150 plus 20 gives 160.
			needBase.ChangeValue(needBase.Value + value);
			return needBase.Value;
		}

		public float GetNeedValue(g_emNeedType type)
		{
			NeedBase needBase;
			if (!this.m_mapNeeds.TryGetValue((int)type, out needBase))
			{
				// An absent need reads as full.
				return 100f;
			}
			return needBase.RealValue;
		}

		public int GetNeedLevel(g_emNeedType type)
		{
			NeedBase needBase;
			if (!this.m_mapNeeds.TryGetValue((int)type, out needBase))
			{
				return 0;
			}
			// The level is recomputed from RealValue instead of reading the cached Level.
			return needBase.GetLevel();
		}

		public void Step(float dt)
		{
			foreach (KeyValuePair<int, NeedBase> keyValuePair in this.m_mapNeeds)
			{
				// Callbacks that add or remove needs during this loop would invalidate the
				// dictionary enumeration.
				keyValuePair.Value.Step(dt);
			}
		}

		public Dictionary<int, NeedBase> m_mapNeeds = new Dictionary<int, NeedBase>();
	}
}
