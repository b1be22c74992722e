/*
 * Mines a mineral thing by wearing down its health until Hp is at or below 1. Without a pickaxe
 * the npc gets a mood and a message; with one, the message is removed and the pickaxe is shown in
 * hand. On success OnLeaveToil clears fog around the site, drops the yield and removes the thing
 * from the world. It may also injure the npc and gives Mining experience. The mined thing is saved
 * by ID.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilMine : ToilBase
	{
		PlantThing m_cMine;

		public ToilMine() { }

		public ToilMine(PlantThing mine)
		{
			m_cMine = mine;
		}

		protected override void OnGetSaveData(SaveLoad.SL_Toil data)
		{
			data.nP1 = m_cMine.ID;
		}

		protected override void OnAfterLoad(SaveLoad.SL_Toil data)
		{
			m_cMine = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as PlantThing;
		}
		
		protected override void OnEnterToil(KStateQUnit unit)
		{
			npc.view.Face2Pos(m_cMine.ViewPos);

			if (npc.Equip.FindTool("Item_SysPickaxe")== null)
			{
				npc.AddMood("NoTool", TFMgr.Get("采矿"));
				if (!MessageMgr.UseOldMessage)
				{
					MessageMgr.Instance.AddMessage(30, new List<Thing>() { npc }, null);
				}
			}
			else
			{
				if (!MessageMgr.UseOldMessage)
				{
					MessageMgr.Instance.RemoveMessage(30, new List<Thing>() { npc });
				}

				npc.view.HandWeapon(true, g_emEquipType.None, "Item_SysPickaxe", npc.Equip.IsNormalWeapon(npc.Equip.GetEquipReal(g_emEquipType.Weapon)));
			}
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// DropWork 60 with efficiency 1 and MiningSpeed 2 gives 30 seconds. Each step then
			// removes dt/30 of MaxHp, so a 0.5 second step takes 1/60 of it.
			float workt = m_cMine.def.Harvest.DropWork / (npc.GetWorkEfficiency(Job) * npc.GetProperty("MiningSpeed"));
			// Progress is the share of health already lost, read before this step's damage.
			SetProgress(1f - m_cMine.Hp / m_cMine.MaxHp);
			m_cMine.AddHealth(-(dt / workt) * m_cMine.MaxHp, g_emDamageSource.Work);
			if (m_cMine.Hp <= 1f)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (m_bDid)
			{
				OpenFog(m_cMine.Key);

				// The yield multiplier is the npc's mining yield efficiency scaled by one plus the
				// current event driver's drop bonus.
				var _cItem = m_cMine.DoDrop(npc, true, npc.GetProperty("MiningYieldEfficiency") * (1.0f + GameEventMgr.Instance.GetCurDriver().DropAddp));

				if(_cItem != null)
				{
					// 获得成就 开采“石盒”（成就中是“木盒”，实际数据已改）
					foreach(var item in _cItem)
					{
						if(item.def.Name == "Item_StoneBox2")
						{
							GameWatch.Instance.Achievement.UnLockAchievement(2019);
						}
					}
				}

				// The thing is removed after its drops are made; later lines still read its def
				// for experience.
				ThingMgr.Instance.RemoveThing(m_cMine);

				if (World.RandomRate(npc.GetProperty("MiningInjuredChance")))
				{
					Job.RandomDamage();
				}

				int miningwork = m_cMine.def.Harvest.DropWork;
				float content = 1.0f;
				content = npc.GetProperty("WorkKindEXPContent_Mining");
				npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Mining, content* miningwork);
				Job.DoLoveJob();
			}

			// The tool is lowered whether or not mining finished.
			npc.view.HandWeapon(false, g_emEquipType.Weapon);
		}
		/// <summary>
		/// Clears fog on the mined cell and on every neighbor cell GridMgr returns for it.
		/// </summary>
		private void OpenFog(int key)
		{
			int x, z;
			GridMgr.Inst.Key2P(key, out x, out z);
			MapRender.Instance.Fog.Unfog(x, z);

			List<int> Result = GridMgr.Inst.GetNeighbor(key);
			foreach (int keyaimgrid in Result)
			{
				GridMgr.Inst.Key2P(keyaimgrid, out x, out z);
				MapRender.Instance.Fog.Unfog(x, z);
			}
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("开采:{0}"), m_cMine.GetName());
		}

		public override string GetToilKey()
		{
			return "mine";
		}

		protected override void OnNpcStoryTrigger()
		{
			NpcMgr.Instance.TriggerNpcStory("Mine", npc, null, m_cMine.GetName());
		}

		public override string ToilAnimation
		{
			get
			{
				// The swing animation depends on whether a pickaxe is found, matching the check
				// made on entry.
				if(npc.Equip.FindTool("Item_SysPickaxe") != null)
				{
					return "firewood";
				}
				else
				{
					return "kswork";
				}
			}
		}
	}
}
