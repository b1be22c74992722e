/*
 * Runs one spell cast by an NPC on a target NPC. The effect is picked by the command definition's
 * Param. OnEnterToil looks up the magic definition named in the command's WorkParam3, checks and
 * pays its costs, and sets paired special flags on the caster and the target. OnStepToil runs each
 * step and dispatches on Param: it either drains continuously, or waits until keeptime reaches
 * magic.Param1 and then applies a one-shot effect. OnLeaveToil removes the same flags in matching
 * counts and records school data and achievements. Only targetid and param are saved, and
 * OnAfterLoad rebuilds target and magic from them and from the command.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilAbsorbGong : ToilBase
	{
		/// <summary>
		/// Leaves targetid at 0, so OnAfterLoad skips the ID lookup and target stays null.
		/// </summary>
		public ToilAbsorbGong()
		{
		}
		/// <summary>
		/// Keeps both the live reference and its ID, because only the ID is written to saves.
		/// </summary>
		public ToilAbsorbGong(Npc t)
		{
			target = t;
			targetid = t.ID;
		}
		//读档时
		protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
		{
			// A non-positive ID means no target was stored, so target stays null.
			if (targetid > 0)
			{
				target = ThingMgr.Instance.FindThingByID(targetid) as Npc;
			}
			// magic is not serialized, so it is looked up again by the name held in WorkParam3.
			magic = PracticeMgr.Instance.GetMagicDef((string)Job.CMD.WorkParam3);
			if (target != null)
			{
				// Restores the link OnEnterToil made, with the target pointing at this command and
				// this NPC as caster. OnLeaveToil clears it.
				target.WantSee = Job.CMD as CommandCanSeeBase;
				target.WantSee.Caster = npc;
			}
		}

		/// <summary>
		/// Priority order: the magic's own animation if it has one, then "dazuo" when there is no
		/// target, otherwise "chuangong1".
		/// </summary>
		public override string ToilAnimation
		{
			get
			{
				if(magic != null && !string.IsNullOrEmpty(magic.Ani))
				{
					return magic.Ani;
				}
				if (target == null)
                {
					return "dazuo";
				}
                return "chuangong1";
			}
		}
		protected override void OnEnterToil(KStateQUnit unit)
		{
			GException.G_Assert(Job.CMD.WorkParam3 != null);
			magic = PracticeMgr.Instance.GetMagicDef((string)Job.CMD.WorkParam3);
			GException.G_Assert(magic != null);
			if (Job.CMD.def.Param == 5)
			{
				// Example: MaxLing 4000 gives p = min(100, 20) = 20, so param = 0.5 + 1 = 1.5. At
				// MaxLing 20000 or more, p caps at 100 and param at 5.5. param is saved so
				// OnLeaveToil removes exactly the same bonus.
				float p = UnityEngine.Mathf.Min(100f, npc.MaxLing * 0.005f);
				param = 0.5f + 0.05f * p;
				target.PropertyMgr.ModifierProperty("MagicDamageRecoveryPowerAddV", param, 0f, 0f, 0f);
			}
			// These flags are set before the cost check. The counts (1, 1 and 2) match the
			// SubSpecialFlag calls in OnLeaveToil.
			target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED, 1);
			npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE, 1);
			npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
			//预消耗
			if (npc.LingV < magic.CostLing || npc.MaxAge - npc.Age < magic.CostAge || npc.PropertyMgr.Practice.StageValue < magic.CostGong)
			{
				// If the caster cannot cover any one cost (spirit, remaining lifespan MaxAge -
				// Age, or stage progress), the toil ends at once with m_bDid false and nothing
				// deducted.
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}
			// Costs, penalty and school scores are all applied only after all three checks pass.
			npc.AddLing(-magic.CostLing);
			npc.PropertyMgr.AddMaxAge(-magic.CostAge);
			npc.PropertyMgr.Practice.AddPractice(-magic.CostGong);
			npc.PropertyMgr.Practice.AddPenalty(magic.Penalty);
			SchoolMgr.Instance.BaseScore += magic.ScoreBase;
			SchoolMgr.Instance.BadScore += magic.ScoreBad;
			SchoolMgr.Instance.GoodScore += magic.ScoreGood;

			npc.view.Face2Pos(target.ViewPos);
			target.WantSee = Job.CMD as CommandCanSeeBase;
			target.WantSee.Caster = npc;
			// FLAG_MAGICING is only set when the caster targets someone else. OnLeaveToil uses the
			// same test, so the counts stay balanced.
			if (target != npc)
            {
				target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING, 1);
			}
			if(magic != null && !string.IsNullOrEmpty(magic.Ani))
            {
				npc.PlayAnimation(magic.Ani, true);
            }
        }

		/// <summary>
		/// Returns a gain multiplier from the caster's room FengShui. It is 1 outside a room or
		/// below the Bad rank; Bad gives 1.1, VeryBad 1.2 and Worst 1.5. Any other rank at or above
		/// Bad keeps 1. Cases 1, 2, 3 and 12 scale practice and tree exp by it.
		/// </summary>
		private float GetAddP()
        {
			float r = 1f;
			if (npc.AtRoom != null && npc.AtRoom.FengShui >= g_emFengshuiRank.Bad)
			{
				g_emFengshuiRank addr = npc.AtRoom.FengShui;
				if (addr == g_emFengshuiRank.Bad)
				{
					r = 1.1f;
				}
				if (addr == g_emFengshuiRank.VeryBad)
				{
					r = 1.2f;
				}
				if (addr == g_emFengshuiRank.Worst)
				{
					r = 1.5f;
				}
			}
			return r;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			bool flag = false;
			bool flag2 = false;
			// The toil ends when the target is missing or invalid. It also ends when the target is
			// dead, except for Params 23, 24 and 25, which keep going on a dead target.
			if (target == null || !target.IsValid || (Job.CMD.def.Param != 23 && Job.CMD.def.Param != 24 && Job.CMD.def.Param != 25 && target.IsDeath))
			{
				flag = true;
			}
			else
			{
				switch (Job.CMD.def.Param)
				{
					// Continuous drain with no timer of its own; it runs until the target becomes
					// invalid or dead. Each second the target loses 1 max age and the caster gains
					// stage value × target Physique × Param2 (same race) or Param3 (other race).
					// Example: stage 2, Physique 5, Param2 0.1, dt 0.5, Bad room → 0.5 × 1.1 =
					// 0.55 practice.
					case 1:
                        {
							float addr = GetAddP();//地脉影响
							target.FightBody.SetLastHit(npc);
							target.PropertyMgr.AddMaxAge(-1 * dt);
							GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.RobAge_Count, dt);
							float addr2 = 0f, addr3 = 0f;
							if (npc.Race == target.Race)
							{
								addr2 = npc.PropertyMgr.Practice.CurStage.Value * target.PropertyMgr.Physique * magic.Param2 * dt;
								// Tree exp depends on the caster's own Physique, using Param4 or
								// Param5 by race.
								addr3 = npc.PropertyMgr.Physique * magic.Param4 * dt;
							}
							else
							{
								addr2 = npc.PropertyMgr.Practice.CurStage.Value * target.PropertyMgr.Physique * magic.Param3 * dt;
								addr3 = npc.PropertyMgr.Physique * magic.Param5 * dt;
							}
							npc.PropertyMgr.Practice.AddPractice(addr2 * addr);
							npc.PropertyMgr.Practice.AddTreeExp(addr3 * addr, false);
							npc.PropertyMgr.Practice.AddPenalty(magic.Param1 * dt);
							break;
						}
					// Same drain as case 1, but uses Charisma with no race split: Param2 for
					// practice, Param3 for tree exp, Param1 for penalty per second.
					case 2:
                        {
							target.FightBody.SetLastHit(npc);
							target.PropertyMgr.AddMaxAge(-1 * dt);
							float addr = GetAddP();
							float addr2 = npc.PropertyMgr.Practice.CurStage.Value * target.PropertyMgr.Charisma * magic.Param2 * dt;
							float addr3 = npc.PropertyMgr.Charisma * magic.Param3 * dt;
							npc.PropertyMgr.Practice.AddPractice(addr2 * addr);
							npc.PropertyMgr.Practice.AddTreeExp(addr3 * addr, false);
							npc.PropertyMgr.Practice.AddPenalty(magic.Param1 * dt);
							break;
						}
					// One-shot after Param1 seconds: Intelligence-based gains, then the target is
					// killed. flag is not set here, so ending relies on the dead-target check at
					// the top of a later step.
					case 3:
                        {
							// Progress is keeptime as a fraction of Param1; for example, 3 of 10
							// seconds shows 0.3.
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
                            {
								float addr = GetAddP();//地脉影响
								target.FightBody.SetLastHit(npc);
								float addr2 = npc.PropertyMgr.Practice.CurStage.Value * target.PropertyMgr.Intelligence * magic.Param2;
								npc.PropertyMgr.Practice.AddPractice(addr2 * addr);
								float addr3 = npc.PropertyMgr.Intelligence * magic.Param3;
								npc.PropertyMgr.Practice.AddTreeExp(addr3 * addr, false);

								target.PropertyMgr.BodyData.Kill(string.Format(TFMgr.Get("{0}的{1}"), new object[]
								{
									npc.GetName(),
									magic.DisplayName
								}), false);
							}
							break;
						}
					// Uses the saved param as a repeating timer instead of keeptime, so it
					// survives a save. Each time param reaches Param1, the target gets the
					// modifier, the caster gets a mood, and param resets to 0.
					case 4:
                        {
							target.FightBody.SetLastHit(npc);
							param = param + dt;
							SetProgress(param / magic.Param1);
							if (param >= magic.Param1)
							{
								if (target.IsDeath || target.HealthState != g_emNpcHealthState.Normal)
								{
									flag = true;
									// This break leaves the switch, so no modifier is added. The
									// toil ends once the target is dead or not in Normal health at
									// a cycle boundary.
									break;
								}
								target.AddModifier("Gong_DevilBlood_LianHun", 1f);
								npc.AddMood("DevilBlood_Satisfy", string.Empty);
								param = 0f;
							}
							break;
						}
					// Uses the same p formula as OnEnterToil. Example: MaxLing 4000 → the caster
					// spends 20 spirit per second and gains 1 practice per second. It stops once
					// spirit falls to 5 or below or the target loses FLAG_MAGICDAMAGE.
					case 5:
                        {
							if (npc.LingV <= 5f || !target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICDAMAGE))
							{
								flag = true;
							}
							else
							{
								float addr = UnityEngine.Mathf.Min(100f, npc.MaxLing * 0.005f);
								npc.PropertyMgr.Practice.AddPractice(addr * dt * 0.05f);
								npc.AddLing(-addr * dt);
							}
							break;
						}
					// Cases 6–9 each raise one base attribute of the target after Param1 seconds,
					// then end the toil.
					case 6:
					case 7:
					case 8:
					case 9:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								if (Job.CMD.def.Param == 6)
								{
									//动态属性增加
									int addv = (int)UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Max((World.RandomRange(6, 10) - target.PropertyMgr.Physique), 0) * 0.7f);
									// The amount is floor(max(r - current, 0) × 0.7), with r drawn
									// from World.RandomRange(6, 10). Example: r 8 and Physique 3
									// give floor(3.5) = 3. An attribute already at or above r
									// gains 0.
									target.PropertyMgr.BaseData.AddAddion(g_emNpcBasePropertyType.Physique, addv, 0f);
									target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_Healing_Physique, 1);
								}
								else if (Job.CMD.def.Param == 7)
								{
									int addv = (int)UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Max((World.RandomRange(6, 10) - target.PropertyMgr.Intelligence), 0) * 0.7f);
									target.PropertyMgr.BaseData.AddAddion(g_emNpcBasePropertyType.Intelligence, addv, 0f);
									target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_Healing_Intelligence, 1);
								}
								else if (Job.CMD.def.Param == 8)
								{
									int addv = (int)UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Max((World.RandomRange(6, 10) - target.PropertyMgr.Charisma), 0) * 0.7f);
									target.PropertyMgr.BaseData.AddAddion(g_emNpcBasePropertyType.Charisma, addv, 0f);
									target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_Healing_Charisma, 1);
								}
								else if (Job.CMD.def.Param == 9)
								{
									int addv = (int)UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Max((World.RandomRange(6, 10) - target.PropertyMgr.Perception), 0) * 0.7f);
									target.PropertyMgr.BaseData.AddAddion(g_emNpcBasePropertyType.Perception, addv, 0f);
									target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_Healing_Perception, 1);
									// Only the Perception branch raises this event, naming
									// VisionRadius.
									EventMgr.Instance.EventTrigger(g_emEvent.NpcPracticeChange, target, new object[] { "VisionRadius" });
								}
								// The caster's reward is 5% of the current stage value, with no
								// FengShui multiplier.
								float addr = npc.PropertyMgr.Practice.CurStage.Value * 0.05f;
								npc.PropertyMgr.Practice.AddPractice(addr);
								flag = true;
							}
							break;
						}
					// Toggle: if the target already carries FLAG_AbsorbGong_5, the modifier is
					// removed; otherwise it is added. Case 11 does the same with the _6 pair.
					case 10:
						{
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								if (target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_AbsorbGong_5))
								{
									target.RemoveModifier("Sys_AbsorbGong_5");

								}
								else
                                {
									Modifier_AbsorbGong_5 mod = target.AddModifier("Sys_AbsorbGong_5", 1f) as Modifier_AbsorbGong_5;
									if (mod != null)
                                    {
										// Records the caster's ID on the modifier and appends the
										// caster's name to its description.
										mod.npcid = npc.ID;
										mod.Desc = mod.GetDesc() + string.Format(TFMgr.Get("\n来自：{0}"), npc.GetName());
									}
								}
								flag = true;
							}
							break;
						}
					case 11:
						{
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								if (target.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_AbsorbGong_6))
								{
									target.RemoveModifier("Sys_AbsorbGong_6");

								}
								else
								{
									Modifier_AbsorbGong_6 mod = target.AddModifier("Sys_AbsorbGong_6", 1f) as Modifier_AbsorbGong_6;
									if (mod != null)
									{
										mod.npcid = npc.ID;
										mod.Desc = mod.GetDesc() + string.Format(TFMgr.Get("\n来自：{0}"), npc.GetName());
									}
								}
								flag = true;
							}
							break;
						}
					// After Param1 seconds, cuts a random number of parts from
					// World.RandomRange(1, 6). Each cut picks an Avc part with probability 0.6,
					// otherwise a Core part. Cutting stops as soon as the target dies.
					case 12:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								float addr = GetAddP();//地脉影响
								target.FightBody.SetLastHit(npc);
								int cuts = World.RandomRange(1, 6);
								int cutrealed = 0;
								for(int i = 0;i < cuts; ++i)
                                {
									var part = target.PropertyMgr.BodyData.RandomPart(World.RandomRate(0.6f) ? g_emBodyPartKind.Avc : g_emBodyPartKind.Core);
									if (part != null && !target.IsDeath)
                                    {
										target.PropertyMgr.BodyData.CutPart(part, true, null);
										// Only parts actually cut are counted. A null part or an
										// already dead target adds nothing to the reward.
										cutrealed++;
										if (target.IsDeath)
                                        {
											break;
										}
									}
								}
								// DieCause is written after the loop, so it covers a death from
								// any of the cuts.
								if (target.IsDeath)
								{
									target.DieCause = string.Format(TFMgr.Get("{0}对其施展的{1}"), new object[]
									{
									npc.GetName(),
									magic.DisplayName
									});
								}
								// Example: stage 2, Param2 0.1, Physique + Intelligence + Charisma
								// = 15, three cuts → 2 × 0.1 × 15 × 3 = 9, then multiplied by the
								// FengShui factor.
								float addr2 = npc.PropertyMgr.Practice.CurStage.Value * magic.Param2 * (target.PropertyMgr.Physique + target.PropertyMgr.Intelligence + target.PropertyMgr.Charisma) * cutrealed;
								npc.PropertyMgr.Practice.AddPractice(addr2 * addr);
								float addr3 = magic.Param3 *(target.PropertyMgr.Physique + target.PropertyMgr.Intelligence + target.PropertyMgr.Charisma) * cutrealed;
								npc.PropertyMgr.Practice.AddTreeExp(addr3 * addr, false);
								flag = true;
							}
							break;
						}
					case 13:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								target.AddMood("Magic1", string.Empty);
								flag = true;
							}
							break;
						}
					case 14:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								target.AddModifier("Gong_LifeBurning", 1f);
								// Grants 60% of the target's MaxLing alongside the modifier.
								target.AddLing(target.MaxLing * 0.6f);
								flag = true;
							}
							break;
						}
					case 15:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								target.PropertyMgr.MoodData.RemoveTimeMood();
								flag = true;
							}
							break;
						}
					// Drops one LingStone (16) or one LingCrystal (17) at the caster's own map
					// key.
					case 16:
					case 17:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								if (Job.CMD.def.Param == 16)
								{
									npc.map.DropItems("Item_LingStone", null, 1, npc.Key, true, true, 0f, -1f, true);
								}
								else
								{
									npc.map.DropItems("Item_LingCrystal", null, 1, npc.Key, true, true, 0f, -1f, true);
								}
								flag = true;
							}
							break;
						}
					case 18:
						{
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
                            {
								//天机推算进行时
								float[] addr = GameEventMgr.Instance.GetRandomWillHappen();
								// With no upcoming event, a "nothing will happen" message is
								// shown. Otherwise element 0 is the event ID and element 1 its
								// time. The message shows the remaining time, computed as that
								// time minus World.Instance.TolSecond.
								if(addr == null)
                                {
									GameEventMgr.Instance.TriggerEvent(10013, npc, TFMgr.Get("似乎什么都不会发生"));
								}
                                else
                                {
									GameEventMgr.EventData eventData = GameEventMgr.Instance.GetEventData((int)addr[0]);
									GameEventMgr.Instance.TriggerEvent(10013, npc, string.Format(TFMgr.Get("{0}可能会出现 {1}"), GameUlt.Second2String(addr[1] - World.Instance.TolSecond), eventData.Name));
								}
								flag = true;
							}
							break;
                        }
					case 19:
						{
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								//天机推算进行时
								string addr = PlacesMgr.Instance.RandomPlace(1);
								g_emExploreKind forekind = PlacesMgr.Instance.RandomPlaceForecast(addr);
								// A default or Free forecast gives a "nothing special" message.
								// Otherwise the place name is shown only if the place is unlocked,
								// with a generic place phrase in its stead, plus
								// ExploreKind2Desc's phrase.
								if (forekind == default(g_emExploreKind) || forekind == g_emExploreKind.Free)
								{
									GameEventMgr.Instance.TriggerEvent(10013, npc, TFMgr.Get("似乎没有什么特殊的事情发生"));
								}
								else
								{
									XiaWorld.PlaceDef pdef = PlacesMgr.Instance.GetPlaceDef(addr);
									PlacesMgr.PlaceData pd = PlacesMgr.Instance.GetPlaceData(addr);
									GameEventMgr.Instance.TriggerEvent(10013, npc, string.Format(TFMgr.Get("门派近期派人前往{0}可能{1}"), pd.UnLock? pdef.DisplayName : TFMgr.Get("某地"), ExploreKind2Desc(forekind)));
                                }
								flag = true;
							}
							break;
						}
					case 20:
                        {
							SetProgress(unit.keeptime / magic.Param1);
							if (unit.keeptime >= magic.Param1)
                            {
								// sParam1 is a comma-separated list of weather names, and one
								// entry is started at random.
								string[] weatherset = magic.sParam1.Split(',');
								if (weatherset != null && weatherset.Length > 0)
                                {
									World.Instance.map.World.Weather.BeginWeather(weatherset[World.RandomRange(0, weatherset.Length)]);
								}
								flag = true;
							}
							break;
						}
					case 22:
						{
							//补全渡魂
							SetProgress(unit.keeptime / (float)magic.Param1);
							if (unit.keeptime >= magic.Param1)
                            {
								// Revives only removed parts whose parent is not also removed,
								// skipping meridians. Example: if both arm and hand are removed,
								// only the arm is revived. Candidates are gathered first, so the
								// parent test sees the removed set before any revival.
								List<NpcBodyData.NpcBodyPart> removedparts = target.PropertyMgr.BodyData.RemovedParts;
								List<NpcBodyData.NpcBodyPart> removerealedparts = new List<NpcBodyData.NpcBodyPart>();
								foreach (NpcBodyData.NpcBodyPart part in removedparts)
								{
									//只接上父部分 子部件不管
									if ((part.Parent != null && removedparts.Contains(part.Parent)) || part.def.Kind == g_emBodyPartKind.Meridian)
									{
										continue;
									}
									else
                                    {
										removerealedparts.Add(part);
                                    }
								}
								foreach (NpcBodyData.NpcBodyPart part in removerealedparts)
								{
									target.PropertyMgr.BodyData.RevivePart(part);
								}
								if (target != null)
									EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, target, new object[] { });
								flag = true;
							}
							break;
						}
					case 23:
                        {
							//搜魂
							SetProgress(unit.keeptime / (float)magic.Param1);
							if (unit.keeptime >= magic.Param1)
                            {
								if(target!= null)
                                {
									// Flags and marks the target, opens the soul-search story with
									// the target bound as Bind and the caster as DoBind, then
									// kills the target.
									target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_SeachSoul, 1);
									if (target.FightBody != null)
									{
										target.FightBody.SetLastHit(npc);
									}
									MapStoryMgr.Instance.TriggerStorySelection("Story_SoulSeach", npc, "_InMap", new SecretData() { Bind = target.ID, DoBind = npc.ID });
									target.PropertyMgr.BodyData.Kill(string.Format(TFMgr.Get("{0}的{1}"), new object[]
									{
										npc.GetName(),
										magic.DisplayName
									}), false);
								}

								flag = true;
							}
							break;
						}
					case 24:
						{
							//灌灵傀儡
							SetProgress(unit.keeptime / (float)magic.Param1);
							if (unit.keeptime >= magic.Param1)
							{
								if(target != null)
                                {
									// A caster holds one bound puppet. Any existing puppet found
									// by the stored ID is killed before the new target is
									// converted.
									int npcPuplet = npc.CheckSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet);
									if(npcPuplet > 0)
                                    {
										Npc npctobekill = ThingMgr.Instance.FindThingByID(npcPuplet) as Npc;
										if(npctobekill != null)
                                        {
											npctobekill.PropertyMgr.BodyData.Kill(TFMgr.Get("被替换"), false);
										}
                                    }
									EffectPool.Instance.GetEffect(49, target.Pos, 5f, false);
									target.Change2Puppet();
									if (target != null)
									{
										// The new puppet starts an idle job lasting 20. Caster and
										// puppet then store each other's IDs in the two bind
										// flags.
										target.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 20f, "Bodybuilding", TFMgr.Get("激活中")));
										npc.SetSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet, target.ID);
										target.SetSpecialFlag(g_emNpcSpecailFlag.PuppetBindNpc, npc.ID);
										target.Author = npc.GetName();
									}
								}

								flag = true;
							}
							break;
						}
					case 25:
						{
							//改造魂匣
							SetProgress(unit.keeptime / (float)magic.Param1);
							if (unit.keeptime >= magic.Param1)
                            {
								if (target != null)
								{
									// Drops the target's soul crystal before killing it.
									target.DropSoulCrystal();
									target.PropertyMgr.BodyData.Kill(string.Format(TFMgr.Get("{0}的{1}"), new object[]
									{
										npc.GetName(),
										magic.DisplayName
									}), false);
								}
								flag = true;
							}
							break;
						}
					default:
						// Any Param without a case here is treated as an error.
						GException.G_Assert(false);
						break;
				}
			}
			// flag2 is never set in this method, so only flag ends the toil here, always with
			// m_bDid true.
			if (flag || (flag2 && npc.PropertyMgr.Practice.TouchNeck))
			{
				m_bDid = true;
				unit.IsFinished = true;
			}
		}
		/// <summary>
		/// Turns a forecast explore kind into the phrase used in case 19's message; any kind not
		/// listed falls to the default phrase.
		/// </summary>
		public string ExploreKind2Desc(g_emExploreKind kind)
		{
			switch (kind)
			{
				case g_emExploreKind.Join:
					return TFMgr.Get("遇到有缘人");
				case g_emExploreKind.Story:
				case g_emExploreKind.Story_Cold:
					return TFMgr.Get("有所奇遇");
				case g_emExploreKind.GoodFight:
				case g_emExploreKind.BadFight:
					return TFMgr.Get("与人发生争斗");
				case g_emExploreKind.Visit:
					return TFMgr.Get("与当地门派有所交流");
				case g_emExploreKind.Find:
				case g_emExploreKind.Find_Cold:
					return TFMgr.Get("有所收获");
				case g_emExploreKind.Treasure:
				case g_emExploreKind.HighFind:
				case g_emExploreKind.HighFind_Cold:
					return TFMgr.Get("大有收获");
				case g_emExploreKind.Secret:
				case g_emExploreKind.Secret_Cold:
					return TFMgr.Get("探听到重要消息");
				default:
					return TFMgr.Get("小有收获");
			}
		}
		/// <summary>
		/// Undoes OnEnterToil's flags and links, then does the bookkeeping.
		/// </summary>
		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (Job.CMD.def.Param == 5 && target != null)
			{
				// Subtracts the same param that OnEnterToil added, so the target's recovery bonus
				// returns to its earlier value.
				target.PropertyMgr.ModifierProperty("MagicDamageRecoveryPowerAddV", -param, 0f, 0f, 0f);
			}
			if (target != null)
			{
				target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED, 1);
				if (target != npc)
				{
					target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING, 1);
				}
				if (target.WantSee != null)
				{
					target.WantSee.Caster = null;
					target.WantSee = null;
				}
			}
			npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE, 1);
			npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
			// The mood is only applied when the cast succeeded and the target can act. m_bDid is
			// then set to true no matter how the cast went.
			if (m_bDid && target != null && target.CanDoAction)
			{
				PracticeMgr.Instance.AddMagicMood(magic, target, npc);
			}
			// School data is counted on every leave, including casts that failed the cost check.
			SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Magic, 1);
			m_bDid = true;
			// Params 23, 4, 3, 11 and 12 each add 1 to their own achievement counter.
			switch (Job.CMD.def.Param)
			{
				case 23:
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.SeachSoul_Count, 1);
					break;
				case 4:
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.RefiningSoul_Count, 1);
					break;
				case 3:
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Ghost_Count, 1);
					break;
				case 11:
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Parasitic_Count, 1);
					break;
				case 12:
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Sacrifice_Count, 1);
					break;
			}
			// The achievement check and tracking point only apply to the player's own NPCs, not
			// visitors.
			if (magic != null && npc.IsPlayerThing && !npc.IsVistor)
			{
				GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.UseMagic, 0, magic.Name);
				GameWatch.Instance.BuryingPoint(BuryingPointType.Magic, magic.Name);
			}
		}
		protected override void OnNpcStoryTrigger()
		{
			NpcMgr.Instance.TriggerNpcStory("CastMagic", npc, null, magic.DisplayName, false, false);
		}
		public override string GetToilKey()
		{
			return "absorbgong";
		}
		public override string GetDesc()
		{
			if (magic != null)
			{
				return magic.Desc;
			}
			return TFMgr.Get("施法");
		}
		[JsonProperty]
		private int targetid;
		[JsonProperty]
		private float param;
		/// <summary>
		/// Runtime-only references, rebuilt after a load from targetid and WorkParam3.
		/// </summary>
		private Npc target;
		private MagicDef magic;
	}
}
