/*
 * Runs an npc's work at a building's production machine for one produce kind until the current
 * task succeeds, fails or is abandoned. Each step builds an efficiency from the job, the kind's
 * speed property and the building's fengshui, plus a success chance and yield factor for cooking
 * and dan refining. It feeds eff*dt to ProduceMachine.Making, whose result is used as progress,
 * with -1 meaning failure. On leave the npc exits the building, may be hurt or leave dust, and
 * gains skill experience from the accumulated Workload.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilMakeItem : ToilBase
	{
		BuildingThing Building;

		[JsonProperty]
		g_emProduceKind kind;

		/// <summary>
		/// The running total of eff*dt; OnLeaveToil turns it into skill experience.
		/// </summary>
		[JsonProperty]
		float Workload;
		[JsonProperty]
		int DanRate;

		/// <summary>
		/// World time of the last search for a better job. It carries no JsonProperty, so it starts
		/// at zero again after a load.
		/// </summary>
		float newjobT;

		
		/// <summary>
		/// A failed refining drops one of these items, picked at random.
		/// </summary>
		string[] FailDans = new string[]
		{
			"Item_Dan_Fail1",
			"Item_Dan_Fail2",
			"Item_Dan_Fail3",
			"Item_Dan_Fail4",
			"Item_Dan_Fail5"
		};

		public ToilMakeItem() { }

		public ToilMakeItem(BuildingThing b,g_emProduceKind k)
		{
			Building = b;
			kind = k;
		}

		protected override void OnGetSaveData(SaveLoad.SL_Toil data)
		{
			data.nP1 = Building.ID;
		}

		protected override void OnAfterLoad(SaveLoad.SL_Toil data)
		{
			Building = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as BuildingThing;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			if (kind == g_emProduceKind.RefiningDan)
			{
				// Refining reads the first entry of the machine's produce list as the formula
				// being made.
				var data = Building.ProduceMachine.m_lisProduceList[0];
				DanFormulaDef d = PracticeMgr.Instance.GetDanFormulaDef(data.Param);
				
				ThingDef dand= ThingMgr.Instance.GetDef(g_emThingType.Item, d.ItemName);
				// The ling cost grows with the cube of the dan rate above 5, with a floor of 1. A
				// rate of 6 or less costs 200; a rate of 7 costs 200*2^3 = 1600.
				float pay = 200 * Mathf.Pow(Mathf.Max(1, dand.Rate - 5), 3f);

				DanRate = dand.Rate;
				npc.AddLing(-pay);

				npc.PlayAnimation("chuangong1");
			}
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// After 48 seconds in this step, every 5 seconds of world time the npc looks for
			// another job. It abandons this one, leaving m_bDid false, when that job's
			// BehavioursSort is lower than this job's.
			if (unit.keeptime > 48 && World.Instance.TolSecond - newjobT >= 5.0f)
			{
				newjobT = World.Instance.TolSecond;
				JobBase newjob = npc.JobEngine.TryFindJob();
				if (newjob != null && newjob.BehavioursSort < Job.BehavioursSort)
				{
					unit.IsFinished = true;
					return;
				}
			}

			float eff = npc.GetWorkEfficiency(Job);

			switch (kind)
			{
				case g_emProduceKind.Cooking:
					{
						eff *= npc.GetProperty("CookingSpeed");
						break;
					}
				case g_emProduceKind.DrugProduct:
					{
						eff *= npc.GetProperty("DrugProductSpeed");
						break;
					}
				case g_emProduceKind.Handwork:
					{
						eff *= npc.GetProperty("HandworkSpeed");
						break;
					}
				case g_emProduceKind.Smithing:
					{
						eff *= npc.GetProperty("SmithingSpeed");
						break;
					}
				case g_emProduceKind.StoneWork:
					{
						eff *= npc.GetProperty("StoneWorkSpeed");
						break;
					}
				case g_emProduceKind.Sew:
					{
						eff *= npc.GetProperty("TailoringSpeed");
						break;
					}
                case g_emProduceKind.CutWood:
                {
                    eff *=npc.GetProperty("CuttingSpeed");
                    break;
                }
                case g_emProduceKind.RefiningDan:
                    {
                        eff *= npc.GetProperty("DanMake_Speed") + npc.GetProperty("DanMake_SpeedAddV");
                        break;
                    }
            }
			// Fengshui adds a table fraction indexed by the building's fengshui level; a table
			// value of 0.2 turns eff 1.0 into 1.2.
			eff *= (1.0f + GameDefine.BuildingFengshui2Efficiency[(int)Building.FengShui]);

			// Success chance and yield factor both default to 1; only cooking and refining change
			// them.
			float sc = 1f;

			if (kind == g_emProduceKind.Cooking)
			{
				sc = npc.GetProperty("CookingSuccessChance");
				sc += GameDefine.BuildingFengshui2Success[(int)Building.FengShui];
			}

			float plus = 1f;

			if (kind == g_emProduceKind.RefiningDan)
			{
                var data = Building.ProduceMachine.m_lisProduceList[0];
                DanFormulaDef d = PracticeMgr.Instance.GetDanFormulaDef(data.Param);

				// The refining chance is the formula's base rate plus the npc's rate properties
				// plus the fengshui bonus. The element relation below then shifts it.
				sc = d.SuccessRate + npc.GetProperty("DanMake_SuccessRate") + npc.GetProperty("DanMake_SuccessRateAddV");
				sc += GameDefine.BuildingFengshui2Success[(int)Building.FengShui];

				plus = npc.GetProperty("DanMake_Yield") + npc.GetProperty("DanMake_YieldAddP");

				ThingDef dand = ThingMgr.Instance.GetDef(g_emThingType.Item, d.ItemName);
                // For example, a summed chance of 0.5 becomes 0.7 with 1.5 times the yield under
                // Born, and 0.3 with half the yield under Contrary.
                switch (GameDefine.CheckElementRelation(dand.ElementKind, Building.ElementKind))
                {
                    case g_emElementRelation.Born:
                        sc += 0.2f;
                        plus *= 1.5f;
                        break;
                    case g_emElementRelation.Contrary:
                        sc -= 0.2f;
                        plus *= 0.5f;
                        break;
                    case g_emElementRelation.Same:
                        sc += 0.1f;
                        plus *= 1.2f;
                        break;
                }
            }

			Workload += eff*dt;
			// The task name is read before Making is called and is passed to the success or
			// failure story.
			string name = Building.ProduceMachine.GetTask(0).thingDef.ThingName;
			// The result is treated as progress: 1 or more finishes the task and -1 marks failure.
			float prog = Building.ProduceMachine.Making(eff*dt, npc,kind, sc, plus);
			SetProgress(prog);
			if (prog >= 1f)
			{
				switch (kind)
				{
					case g_emProduceKind.RefiningDan :
						{
							MessageMgr.Instance.AddMessage(39, new List<Thing>() { npc });
						}
						break;
				}
				
				NpcStory(kind, 1,name);
				if (Building.View != null)
				{
					Building.View.OnWorkFinished(true);
				}
				m_bDid = true;
				unit.IsFinished = true;
			}
			else if (prog == -1)
			{
				if (Building.View != null)
				{
					Building.View.OnWorkFinished(false);
				}
				NpcStory(kind, 2,name);
				if (kind == g_emProduceKind.Cooking)
				{
					// A failed cook drops one Item_HorribleMeal at the building, credited to the
					// npc with its ling removed, and sets a fire at the building's key.
					var Items = Building.map.DropItems("Item_HorribleMeal",null, 1, Building.Key);

					if (Items != null)
					{
						foreach (var item in Items)
						{
							if (item != null)
							{
								item.Author = npc.GetName();
								item.AddLing(-item.LingV);
							}
						}

					}
					npc.map.Spread.AddFireAtKey(Building.Key, 1, true);
				}

				if (kind == g_emProduceKind.RefiningDan)
				{
					npc.PropertyMgr.Practice.AddTreeExp(50f);
					// A failed refining still gives 50 tree experience. It drops a random count,
					// from World.RandomRange(1, 6), of one randomly chosen fail dan.
					var Items = Building.map.DropItems(FailDans[World.RandomRange(0, FailDans.Length)],null, World.RandomRange(1, 6), Building.Key);
					if (Items != null)
					{
						foreach (var item in Items)
						{
							if (item != null)
							{
								item.Author = npc.GetName();
							}
						}
					}

					// 炼丹失败 却视为工作完成
					MessageMgr.Instance.AddMessage(39, new List<Thing>() { npc },null, 1);
				}

				// Failure also sets m_bDid, so the step counts as done for OnLeaveToil.
				m_bDid = true;
				unit.IsFinished = true;
			}
			
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			// The npc leaves the building however the step ended, including the early exit for a
			// better job.
			npc.JumpOutFromBuilding(false);

			// 铁匠受伤
			if(kind == g_emProduceKind.Smithing && World.RandomRate(npc.GetProperty("SmithingInjuredChance")))
			{
				Job.RandomDamage();
			}

            // There is a 0.1 chance of dust at the building each time the step ends.
            if (World.RandomRate(0.1f))
            {
                ThingMgr.Instance.AddDust(Building.Key);
            }

            // Refining and None give no skill experience here. Other kinds map to a work kind and
            // then to a skill, and kinds without a skill link give none. Experience is content
            // times Workload, so content 0.5 and Workload 40 give 20; CutWood keeps content 1.
            if (kind != g_emProduceKind.None && kind!= g_emProduceKind.RefiningDan)
			{
				float content = 1.0f;
				g_emBehaviourWorkKind bwk = GameDefine.ProdeceLinkWork[kind];
				if (GameDefine.BehaviourLinkSkill.ContainsKey(bwk))
				{
					g_emNpcSkillType skt = GameDefine.BehaviourLinkSkill[bwk];
					switch (kind)
					{
						case g_emProduceKind.Cooking:
							content = npc.GetProperty("WorkKindEXPContent_Cook");
							break;
						case g_emProduceKind.DrugProduct:
							content = npc.GetProperty("WorkKindEXPContent_Pharmacy");
							break;
						case g_emProduceKind.Handwork:
							content = npc.GetProperty("WorkKindEXPContent_Make");
							break;
						case g_emProduceKind.Smithing:
							content = npc.GetProperty("WorkKindEXPContent_Make");
							break;
						case g_emProduceKind.StoneWork:
							content = npc.GetProperty("WorkKindEXPContent_StoneProcessing");
							break;
						case g_emProduceKind.Sew:
							content = npc.GetProperty("WorkKindEXPContent_Make");
							break;
					}
					npc.PropertyMgr.SkillData.AddSkillExp(skt, content* Workload);
				}
			}
			// Each refining attempt counts toward the dan achievement, successful or not. m_bDid
			// is false here only after the early exit, which then reports failed work to the
			// building view.
			if (kind == g_emProduceKind.RefiningDan)
			{
				GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Dan_Count, 1f);
				//没成功也算建筑工作结束
				if (!m_bDid && Building.View != null)
				{
					Building.View.OnWorkFinished(false);
				}
			}					
			Job.DoLoveJob();
		}

		public override string GetDesc()
		{
			switch (kind)
			{
				case g_emProduceKind.Cooking:
					{
						return TFMgr.Get("烹饪");
					}
				case g_emProduceKind.DrugProduct:
					{
						return TFMgr.Get("制药");
					}
				case g_emProduceKind.Handwork:
					{
						return TFMgr.Get("手工制作");
					}
				case g_emProduceKind.Smithing:
					{
						return TFMgr.Get("锻造");
					}
				case g_emProduceKind.StoneWork:
					{
						return TFMgr.Get("切石");
					}
				case g_emProduceKind.Sew:
					{
						return TFMgr.Get("裁缝");
					}
				case g_emProduceKind.RefiningDan:
					{
						return TFMgr.Get("炼丹");
					}
				default :
					{
						return TFMgr.Get("做东西");
					}
				
			}
		}

		protected override void OnNpcStoryTrigger()
		{
			NpcStory(kind, 0, Building.ProduceMachine.GetTask(0).thingDef.ThingName);
		}

		/// <summary>
		/// The story key is the kind name plus Succeed for t 1 or Failed for t 2, as in
		/// SmithingFailed; t 0 uses the bare name.
		/// </summary>
		void NpcStory(g_emProduceKind kind, int t,string obj)
		{
			string ks = kind.ToString();
			if (t==1)
			{
				ks += "Succeed";
			}
			if (t == 2)
			{
				ks += "Failed";
			}
			NpcMgr.Instance.TriggerNpcStory(ks, npc, null, obj);
		}

		public override string GetToilKey()
		{
			if (kind != g_emProduceKind.None)
			{
				// The key is the kind's name in lower case, so Cooking gives cooking; None gives
				// null.
				return ((g_emProduceKind)kind).ToString().ToLower();
			}
			return null;
		}
	}
}
