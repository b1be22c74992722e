/*
 * Builds two static lookup tables that map a selection sort (building, item, plant, storage area,
 * plant area, tang area, NPC) to a list of action-button definitions, each made of delegates that
 * take the selected Thing and AreaBase. Most entries pair an IsVaild predicate with an Act that
 * does one of three things: changes game state directly, opens a selection window whose callback
 * does the work, or switches UILogicMgr into a mode that carries the target and a command type.
 * Toggle-style entries look for an existing command on the thing. Act adds it when absent and
 * removes or finishes it when present, and IsActed reports that same presence, so both read one
 * shared state. The nested command class packages that toggle for one named command, with optional
 * linked commands cleared when it is added.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// Holds the nested toggle class and the two tables. Both dictionaries are static field
/// initializers, so every entry is built once, when the type is first touched. That includes every
/// TFMgr.Get lookup for names and descriptions, and the resulting strings are kept from then on.
/// </summary>
public class ThingUICommandDefine
{
    /// <summary>
    /// Button bound to one command name; its constructor wires Act and IsActed to the private
    /// toggle and check below. Object initializers run after the constructor, so a table entry that
    /// sets Act in its initializer replaces the toggle but keeps CheckActed as IsActed. The
    /// Dismantle, WalkerAccept and WalkerPersuade entries do exactly that.
    /// </summary>
    public class ThingUIActionBntCMD : ThingUIActionBntBase
    {
        /// <summary>
        /// Command name that DoAct adds or removes and CheckActed looks up on the selected thing;
        /// it is set once in the constructor.
        /// </summary>
        protected string CommandName;
        /// <summary>
        /// Commands removed from the thing at the moment CommandName is added, which keeps mutually
        /// exclusive orders from sitting on one thing together. Null or an empty list skips that
        /// step.
        /// </summary>
        List<string> Links;


        /// <summary>
        /// Only the command name and links are kept; labels, icons and the IsVaild predicate come
        /// from each table entry's object initializer, which runs after this body.
        /// </summary>
        public ThingUIActionBntCMD(string cmd, object param = null, List<string> linkcmds = null)
        {
            CommandName = cmd;
            Links = linkcmds;
            Act = DoAct;
            IsActed = CheckActed;
        }



        /// <summary>
        /// Toggle keyed on presence. With no CommandName command on the thing, it adds one and then
        /// strips each linked command; otherwise it removes CommandName. Example: the plant Harvest
        /// button links Cutoff, so pressing it on a plant marked for Cutoff adds Harvest and drops
        /// Cutoff, and a second press removes Harvest. The area argument is ignored.
        /// </summary>
        void DoAct(Thing t, AreaBase a)
        {
            // A null result and an empty list are both treated as absent, so either one leads to
            // the add branch.
            List<Command> cmds = t.CheckCommand(CommandName);
            if (cmds == null || cmds.Count == 0)
            {
                t.AddCommand(CommandName);
                // Links is null for buttons built without a list, and empty for the NPC buttons
                // that pass new List<string>(). In both cases no other command is touched.
                if (Links != null)
                {
                    Links.ForEach(name =>
                    {
                        t.RemoveCommand(name);
                    });
                }
            }
            else
            {
                t.RemoveCommand(CommandName);
            }
        }


        /// <summary>
        /// Reports acted only when at least one found command passes IsValid, so commands that fail
        /// IsValid do not light the button. A null list gives false. An empty list falls through
        /// the loop, which also gives false.
        /// </summary>
        bool CheckActed(Thing t, AreaBase a)
        {
            List<Command> cmds = t.CheckCommand(CommandName);
            if (cmds == null)
            {
                return false;
            }

            foreach (Command cmd in cmds)
            {
                if (cmd.IsValid())
                {
                    return true;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// Buttons keyed by sort, with the Npc sort as the only key. Both entries first require Normal
    /// health, then a player-owned, living, valid NPC. The flee entry adds a separate enable check
    /// tied to combat.
    /// </summary>
    public static Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>> sThingUIFightCommands = new Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>>() {
        
        {
            g_emSelectThingSort.Npc, new List<ThingUIActionBntBase>() {
                        new ThingUIActionBntBase()
                        {
                            // Attack order. It is valid only for player NPCs in Normal health. Act
                            // does not attack by itself: it hands the NPC and the Attack command
                            // type to IndividualCommand mode.
                            Name = TFMgr.Get("攻击"),
                            Desc = TFMgr.Get("选择一个单位,对其发起攻击。"),
                            IsVaild = (t,a) => {
                                Npc npc = t as Npc;
                                // Any health state other than Normal rejects the NPC before the
                                // ownership and death checks run.
                                if(npc.HealthState!= g_emNpcHealthState.Normal)
                                {
                                    return false;
                                }
                                return npc.IsPlayerThing && !npc.IsDeath && npc.IsValid;},
                            Act = (t,a)=> {
                                Npc npc = t as Npc;
                                // Menu data for the mode switch carries only an icon path.
                                UIMainMenuListDef_Data io = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_yangshen01"};
                                // The object array holds the acting NPC first and the command type
                                // second; the false flag is passed through unchanged.
                                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, io, false, new object[] { npc, g_emIndividualCommandType.Attack });
                            }
                        },
                        new ThingUIActionBntBase()
                        {
                            Name = TFMgr.Get("逃跑"),
                            Desc = TFMgr.Get("脱离战斗并尝试逃跑"),
                            IsVaild = (t,a) => {
                                // Same validity rule as the attack entry, so both buttons appear
                                // together for the same NPCs.
                                Npc npc = t as Npc;
                                if(npc.HealthState!= g_emNpcHealthState.Normal)
                                {
                                    return false;
                                }                                
                                return npc.IsPlayerThing && !npc.IsDeath && npc.IsValid;},
                            IsEnable = (t,a) => {
                                // IsEnable adds the combat conditions: FightBody must report
                                // fighting and CantStop must be clear. IsVaild can therefore pass
                                // outside combat while IsEnable fails.
                                Npc npc = t as Npc;                                
                                return npc.IsPlayerThing && !npc.IsDeath && npc.IsValid && npc.FightBody.IsFighting&&!npc.FightBody.CantStop;},
                            Act = (t,a)=> {
                                Npc npc = t as Npc;
                                // The fight is interrupted first, then RunAway is set and the
                                // run-away job started. Starting the job before the interrupt
                                // would leave the fight body still engaged while the job begins.
                                npc.FightBody.InterruptFight();
                                // RunAway gets a fixed value of 180 each time the button is
                                // pressed.
                                npc.FightBody.RunAway = 180;
                                // The job is created through JobMgr and begun immediately instead
                                // of being queued behind the NPC's current work.
                                npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway",null, true));
                            }
                        },
                    }
        },
    };

    /// <summary>
    /// Main table with seven sort keys: Building, Item, Plant, StorageSpace, PlantSpace, TangSpace
    /// and Npc, each added once. Dictionary.Add in a collection initializer throws
    /// ArgumentException on a repeated key. A repeated key here would fail type initialization the
    /// first time the class is used.
    /// </summary>
    public static Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>> sThingUICommands = new Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>>() {
        {
                  g_emSelectThingSort.Building, new List<ThingUIActionBntBase>
                  {
                          new ThingUIActionBntBase()
                          {
                              // Cancel-construction entry; Act removes the whole building thing
                              // through ThingMgr.
                              Name = TFMgr.Get("取消建造"),
                              Hide = true,
                              Icon = "res/Sprs/ui/icon_quxiaojianzao01",
                              IsVaild = (t,a) => {
                                  BuildingThing thing = t as BuildingThing;
                                  // Accepts states from WaitMats up to but not including Working,
                                  // in enum order. Once a building reaches Working, this entry no
                                  // longer applies.
                                  return thing.BuildingState >= g_emBuildingState.WaitMats && thing.BuildingState < g_emBuildingState.Working;},
                              Act = (t,a)=> {
                                  BuildingThing build = t as BuildingThing;
                                  ThingMgr.Instance.RemoveThing(build);
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("指定归属"),
                              Icon = "res/Sprs/ui/icon_guishu01",
                              Desc = TFMgr.Get("制定归属，如果对象是床也会改变房间所有者。"),
                              IsVaild = (t,a) => {
                                  // The direct cast throws InvalidCastException on a non-building,
                                  // unlike the as casts in other entries. Valid only at Working or
                                  // later and when the building carries a Practice tag.
                                  BuildingThing thing = (BuildingThing)t;
                                  return thing.BuildingState>=g_emBuildingState.Working && t.TagData.CheckTag("Practice") > 0;},
                              Act = (t,a) =>
                              {
                                  BuildingThing bed = (BuildingThing)t;
                                  // Current owner IDs are gathered so the selection window opens
                                  // with them already chosen; with no owners, the list stays
                                  // empty.
                                  List<int> ownIds = new List<int>();
                                  if (bed.Owners != null)
                                  {
                                      foreach (var owner in bed.Owners)
                                      {
                                          ownIds.Add(owner.ID);
                                      }
                                  }

                                  // Act narrows IsVaild further: the state must also be below
                                  // EndBuilded, or the window never opens.
                                  if ( ((BuildingThing)t).BuildingState >= g_emBuildingState.Working && ((BuildingThing)t).BuildingState < g_emBuildingState.EndBuilded )
                                  {
                                      // The callback receives the chosen NPC IDs. It first strips
                                      // every current owner, then assigns the new ones, so
                                      // reselecting an existing owner removes and re-adds them.
                                      Wnd_SelectNpc.Instance.Select((npcs) => {
                                          // The clearing step runs before the null check on the
                                          // selection, so a null result leaves the building with
                                          // no owners.
                                          if (bed.Owners != null && bed.Owners.Count > 0)
                                          {
                                              // The owners are copied into an array before the
                                              // loop. Enumerating bed.Owners directly would throw
                                              // if SetBed or SetPracticePlace removed entries from
                                              // it mid-loop.
                                              Npc[] oldOwners = new Npc[bed.Owners.Count];

                                              bed.Owners.CopyTo(oldOwners);

                                              foreach (Npc oldOwner in oldOwners)
                                              {
                                                  // IsBed greater than zero picks the bed link;
                                                  // anything else uses the practice-place link. The
                                                  // same test chooses the rank filter passed to the
                                                  // window.
                                                  if (bed.def.Building.IsBed > 0)
                                                  {
                                                      oldOwner.SetBed(null);
                                                  }
                                                  else
                                                  {
                                                      oldOwner.SetPracticePlace(null);
                                                  }
                                              }
                                          }
                                          if (npcs != null)
                                          {
                                              foreach (int e in npcs)
                                              {
                                                  // IDs that no longer resolve to an Npc are skipped
                                                  // silently.
                                                  Npc npc = ThingMgr.Instance.FindThingByID(e) as Npc;
                                                  if (npc != null)
                                                  {
                                                      if (bed.def.Building.IsBed > 0)
                                                      {
                                                          npc.SetBed(bed);
                                                      }
                                                      else
                                                      {
                                                          npc.SetPracticePlace(bed);
                                                      }
                                                  }
                                              }
                                          }
                                      }, bed.def.Building.IsBed > 0? g_emNpcRank.Normal : g_emNpcRank.Disciple, 0, bed.def.Building.OwnerCount, ownIds, null, null, null, null, true);
                                  }
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("生产"),
                              Icon = "res/Sprs/ui/icon_shengchan01",
                              Desc = TFMgr.Get("打开生产面板"),   
                              IsVaild = (t,a) => {
                                  // Produce panel entry for a working building with a produce
                                  // machine that has at least one menu entry.
                                  BuildingThing b = (BuildingThing)t;
                                  // The _YITUI test is the opposite of the next entry's. For a
                                  // given building at most one of the two passes, even though both
                                  // open the same window.
                                  return b.ProduceMachine != null && b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI")<=0  && b.ProduceMachine.m_lisProduceMenu.Count>0;},
                              Act = (t,a) => {
                                  // Act rechecks Working, then opens or refreshes the produce
                                  // window without passing the building to it.
                                  if ( ( (BuildingThing)t ).BuildingState == g_emBuildingState.Working )
                                  {
                                      Wnd_BuildingProduce.Instance.ShowOrUpdate();
                                  }
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("祭祀"),
                              Icon = "res/Sprs/ui/icon_baishi01",
                              Desc = TFMgr.Get("祭祀仙人遗蜕"),   
                              IsVaild = (t,a) => {
                                  // Same as the produce entry except that it requires the _YITUI
                                  // tag to be present.
                                  BuildingThing b = (BuildingThing)t;
                                  return b.ProduceMachine != null && b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI")>0  && b.ProduceMachine.m_lisProduceMenu.Count>0;},
                              Act = (t,a) => {
                                  // As in the produce entry, only a Working building opens the
                                  // window.
                                  if ( ( (BuildingThing)t ).BuildingState == g_emBuildingState.Working )
                                  {
                                      Wnd_BuildingProduce.Instance.ShowOrUpdate();
                                  }
                              }
                          },
                          //激活剑阵
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("激活"),
                              Desc = TFMgr.Get("激活剑阵,需要一个角色前来操作，剑阵会在战斗结束后自动关闭。"),
                              Icon = "res/Sprs/ui/icon_shouliu01",
                              IsVaild = (t,a) => {
                                  // Valid for a working building tagged Zhen; the helper is then
                                  // assumed to be a BuildingHelperZhen.
                                  BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("Zhen") > 0;},
                              IsActed = (t,a) => {
                                  BuildingThing b = t as BuildingThing;
                                  // Any state at or past Runing counts as switched on.
                                  BuildingHelperZhen z = b.Helper as BuildingHelperZhen;
                                  return z.State >= BuildingHelperZhen.CMDState.Runing;},
                              Act = (t,a)=> {
                                  BuildingThing b = t as BuildingThing;
                                  BuildingHelperZhen z = b.Helper as BuildingHelperZhen;
                                  // Act uses the same comparison as IsActed, so a button shown as
                                  // on closes the command and one shown as off opens it.
                                  if (z.State >= BuildingHelperZhen.CMDState.Runing)
                                  {
                                      z.CloseCMD();
                                  }
                                  else
                                  {
                                      z.OpenCMD();
                                  }
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("除魔"),
                              Desc = TFMgr.Get("消耗49点香火值，祖师分身下凡战斗，持续一天。"),
                              Icon = "res/Sprs/ui/icon_zhuangbeidaoju01",
                              IsVaild = (t,a) => {
                                   // This and the six entries after it share one validity pattern.
                                   // The building must be Working and tagged _YITUI. Its helper's
                                   // NpcID must resolve to an Npc, and that Npc's Gong must hold
                                   // one named skill. Which of the seven buttons appear therefore
                                   // depends on that Npc's skills.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  // The helper is cast directly to BuildingHelperYiTui; the _YITUI
                                  // tag test above comes first, so only tagged buildings reach the
                                  // cast.
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  // An ID that no longer resolves to an Npc makes the entry
                                  // invalid instead of failing later in Act.
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  // Each entry in this group checks a different skill name here:
                                  // chumo, jiangdao, guanding, ciqi, kaiguang, cuiti or bihu.
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("chumo");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // The test is less-than, so exactly 49 Incense is enough.
                                  // Example: with 60, the button is enabled and Act leaves 11.
                                  if(b.Incense < 49)
                                  {
                                      return false;
                                  }
                               
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  // Besides the cost, the bound Npc must have AtG false.
                                  return pnpc.AtG == false;
                              },
                              Act = (t,a) => {
                                  BuildingThing b = t as BuildingThing;
                                  // The cost is taken before any of the Npc changes below, and Act
                                  // does not recheck IsEnable.
                                  b.Incense -= 49;

                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                 
                                  // The bound Npc is moved onto the building's key, then given a
                                  // modifier and topped up by its own MaxLing.
                                  pnpc.SetPostion( b.Key);
                                  pnpc.AddModifier("Sys_Jianglingfenshen", 1);
                                  pnpc.AddLing(pnpc.MaxLing);
                                  // Attack, defence and target modes are set to fixed values
                                  // before the idle job starts.
                                  pnpc.AtkMode = 1;
                                  pnpc.DefMode = 1;
                                  pnpc.TargetMode = 2;
                                  // The landing animation plays through an idle job started at
                                  // once.
                                  pnpc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle",null,1f,"Jumpoffjian",TFMgr.Get("落地")));
                                  // A visual effect is spawned at the Npc's new position.
                                  EffectPool.Instance.GetEffect(100003, pnpc.Pos, 10f);
                                  // MessageMgr.UseOldMessage picks between the old MsgMgr call and
                                  // the newer MessageMgr call; exactly one notification is sent.
                                  if (MessageMgr.UseOldMessage)
                                      MsgMgr.Instance.AddMsg(54, pnpc, pnpc.GetName(), 0);
                                  else
                                      MessageMgr.Instance.AddMessage(14, new List<Thing>() {pnpc}, pnpc.GetName());
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("讲道"),
                              Desc = TFMgr.Get("消耗49点香火值，祖师分身下凡讲道，持续一天。(内门弟子会在选择周围的蒲团或者空地听讲)"),
                              Icon = "res/Sprs/ui/icon_baishi01",
                              IsVaild = (t,a) => {
                                   // Same shared validity pattern as the previous entry, keyed on
                                   // the jiangdao skill.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("jiangdao");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // Same 49-Incense threshold and AtG rule as the previous entry.
                                  if(b.Incense < 49)
                                  {
                                      return false;
                                  }
                               
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.AtG == false;
                              },
                              Act = (t,a) => {
                                  // Act only switches to IndividualCommand mode with the building
                                  // and the JiangDao type. No Incense is taken in this entry.
                                  UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null,false, t,g_emIndividualCommandType.JiangDao);
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("灌顶"),
                              Desc = TFMgr.Get("消耗9点香火值，为一名弟子灌顶，直接赐予其50000点参悟值。"),
                              Icon = "res/Sprs/ui/icon_shouliu01",
                              IsVaild = (t,a) => {
                                   // Same shared validity pattern, keyed on the guanding skill.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("guanding");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // Enabled from 9 Incense upward. Unlike the 49-cost entries, the
                                  // bound Npc is not looked up here.
                                  if(b.Incense < 9)
                                  {
                                      return false;
                                  }
                                  return true;
                              },
                              Act = (t,a) => {
                                  // Act only enters IndividualCommand mode with the Guanding type;
                                  // no Incense is taken in this entry.
                                  UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null,false, t,g_emIndividualCommandType.Guanding);
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("赐器"),
                              Desc = TFMgr.Get("消耗25点香火值，获得祖师的赏赐。"),
                              Icon = "res/Sprs/ui/icon_liandan01",
                              IsVaild = (t,a) => {
                                   // Same shared validity pattern, keyed on the ciqi skill.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("ciqi");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // Enabled from 25 Incense upward.
                                  if(b.Incense < 25)
                                  {
                                      return false;
                                  }                              
                                  return true;
                              },
                              Act = (t,a) => {
                                  ThingMgr tmgr = ThingMgr.Instance;

                                  // The item is placed on a free key found from the building's
                                  // key, with 25 as the search argument. Incense is touched only
                                  // when an item actually comes back.
                                  ItemThing item = tmgr.AddItemThing(World.Instance.map.GetFreeKey(t.Key,25), "Item_ZuShiZhiCi",t.map);
                                  // A null item leaves Incense and the scene unchanged.
                                  if (item != null)
                                  {
                                      BuildingThing b = t as BuildingThing;
                             
                                      // The cost is taken only after the item exists. Example: 30
                                      // Incense becomes 5.
                                      b.Incense -= 25;                                   
                                      int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                      Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                      // The bound Npc's name is prepended to the item's own name.
                                      item.SetName(pnpc.GetName() + item.GetName());


                                      // The effect prefab is loaded from Resources and
                                      // instantiated on every use; the FlyLineRender on it draws
                                      // from the building to the new item.
                                      GameObject godo = UnityEngine.Object.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject;
                                      FlyLineRender flyLine = godo.GetComponent<FlyLineRender>();

                                      flyLine.Begin(b.Pos,item.ViewPos);
                                  }
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("开光"),
                              Desc = TFMgr.Get("消耗25点香火值，随机为一个物品提高1~4阶品阶，最高不超过12阶。"),
                              Icon = "res/Sprs/ui/icon_lianbao01",
                              IsVaild = (t,a) => {
                                   // Same shared validity pattern, keyed on the kaiguang skill.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("kaiguang");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // Enabled from 25 Incense upward.
                                  if(b.Incense < 25)
                                  {
                                      return false;
                                  }                              
                                  return true;
                              },
                              Act = (t,a) => {
                                  // Act only enters IndividualCommand mode with the KaiGuang type;
                                  // no Incense is taken in this entry.
                                  UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null,false,t,g_emIndividualCommandType.KaiGuang);
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("淬体"),
                              Desc = TFMgr.Get("消耗25点香火值，为一个外门角色治疗所有疾病，恢复所有器官，并提高五维。"),
                              Icon = "res/Sprs/ui/icon_shouliu01",
                              IsVaild = (t,a) => {
                                   // Same shared validity pattern, keyed on the cuiti skill.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("cuiti");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // Enabled from 25 Incense upward.
                                  if(b.Incense < 25)
                                  {
                                      return false;
                                  }                              
                                  return true;
                              },
                              Act = (t,a) => {
                                  // Act only enters IndividualCommand mode with the CuiTi type; no
                                  // Incense is taken in this entry.
                                  UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, null,false,t,g_emIndividualCommandType.CuiTi);
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("庇护"),
                              Desc = TFMgr.Get("消耗9点香火值，清除所有天气并获得庇护。"),
                              Icon = "res/Sprs/ui/icon_chuanshou01",
                              IsVaild = (t,a) => {
                                   // Same shared validity pattern, keyed on the bihu skill.
                                   BuildingThing b = t as BuildingThing;
                                  bool isvaild = b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_YITUI") > 0;
                                  if(!isvaild)
                                  {
                                      return false;
                                  }
                                  int id = ((BuildingHelperYiTui)b.Helper).NpcID;
                                  Npc pnpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                                  if(pnpc == null)
                                  {
                                      return false;
                                  }
                                  return pnpc.PropertyMgr.Practice.Gong.CheckSkill("bihu");
                              },
                              IsEnable = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // Enabled from 9 Incense upward.
                                  if(b.Incense < 9)
                                  {
                                      return false;
                                  }                              
                                  return true;
                              },
                              Act = (t,a) => {
                                   BuildingThing b = t as BuildingThing;
                                  // The 9-Incense cost is taken first, then the weather changes.
                                  b.Incense -= 9;

                                  // All weather is cleared before the new one begins; in the
                                  // reverse order, the clear would also remove ZuShiBiHu.
                                  World.Instance.Weather.ClearAllWeather();
                                  World.Instance.Weather.BeginWeather("ZuShiBiHu" , true);
                                  // An effect is spawned at the building's view position.
                                  EffectPool.Instance.GetEffect(90016, t.ViewPos, 3);
                              }
                          },
                          //法宝归阵
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("法宝归阵"),
                              Desc = TFMgr.Get("选择一个法宝，将其归入阵法之中。"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_lianbao01",
                              IsVaild = (t,a) => {
                                  // Valid for a working Zhen-tagged building, the same rule as the
                                  // activate entry above.
                                  BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("Zhen") > 0;
                              },
                              IsActed = (t,a) => {
                                  // Acted while a BagCarryItem command exists on the building.
                                  return  t.CheckCommandSingle("BagCarryItem", false) != null;
                              },
                              Act = (t,a) => {
                                  // Toggle: with no BagCarryItem command it enters the
                                  // ItemShelfFabo pick mode; otherwise it removes that command.
                                  if(t.CheckCommandSingle("BagCarryItem", false) == null){
                                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand,null, false, t, g_emIndividualCommandType.ItemShelfFabo);
                                  }else{
                                      t.RemoveCommand("BagCarryItem", false);
                                  }
                              },
                              GetTargetPos = (t,a) => {
                                  // The target marker comes from the pending carry command's
                                  // position. With no command it returns null instead of an empty
                                  // list.
                                  CommandBagCarryItem cmd = t.CheckCommandSingle("BagCarryItem", false) as CommandBagCarryItem;
                                  if(cmd == null)
                                  {
                                      return null;
                                  }
                                  return new List<Vector3>(){cmd.Pos};
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("撰写内容"),
                              Desc = TFMgr.Get("在这个建筑上撰写内容，只有一次机会。"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_chuanshou01",
                              IsVaild = (t,a) => {
                                   // One-time text entry. It is valid only while ExDesc is null or
                                   // empty, so once text is stored the button disappears.
                                   BuildingThing b = t as BuildingThing;
                                  // A WriteTxt tag is required, and the building must be Working.
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("WriteTxt") > 0 && string.IsNullOrEmpty(b.ExDesc);
                              },
                              Act = (t,a)=> {
                                  BuildingThing building = t as BuildingThing;
                                  // Opens an input dialog limited to 7 characters through
                                  // SetInputLength on the returned window.
                                  Wnd_Message.Show(String.Empty,1, (rs) => {
                                      // The building was captured when Act ran, so the callback
                                      // writes to that building even if the selection changes
                                      // meanwhile.
                                      if (building != null)
                                      {
                                          // An empty reply stores an empty ExDesc, which keeps the
                                          // entry valid for another try.
                                          building.ExDesc = rs;
                                          // The view is sent the new title so the displayed text
                                          // matches ExDesc.
                                          building.View.SendViewMessage("SetTitle",building.ExDesc);                                    
                                      }
                                  },true,TFMgr.Get("撰写内容"),1).SetInputLength(7);
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("敲钟"),
                              Desc = TFMgr.Get("敲响警钟,外门弟子会聚集到周围。"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_hand",
                              IsVaild = (t,a) => {
                                   // Valid for a working building tagged Zhong.
                                   BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("Zhong") > 0;
                              },
                              Act = (t,a)=> {
                                  // Three-way press. An existing Alarmbell command is finished.
                                  // Failing that, a pending AlarmbellAction command flagged
                                  // Alarmbell is finished. Otherwise a new simple action is
                                  // queued.
                                  BuildingThing building = t as BuildingThing;
                                  Command monitor = building.CheckCommandSingle("Alarmbell");
                                  if (monitor != null)
                                  {
                                      monitor.FinishCommand(true);
                                  }else
                                  {
                                      CommandSimpleAction act = t.CheckCommandSingle("AlarmbellAction") as CommandSimpleAction;
                                      // The Flag test tells this bell action apart from other
                                      // commands found under the same name.
                                      if (act != null && act.Flag == "Alarmbell") { act.FinishCommand(true);}
                                      else
                                      {
                                          // The new action is created with flag Alarmbell and
                                          // command name AlarmbellAction, which are the two values
                                          // the checks above and IsActed look for.
                                          building.AddSimpleActionCommand(3f,"kszdpugong2", TFMgr.Get("敲钟"), "Alarmbell", 0f, null, 1, null, "AlarmbellAction");
                                      }
                                  }                               
                              },
                              IsActed = (t,a)=> {
                                  // Mirrors Act's two checks, so the button reads as acted exactly
                                  // when a press would finish something instead of starting it.
                                  BuildingThing building = t as BuildingThing;
                                  Command monitor = building.CheckCommandSingle("Alarmbell");
                                  if (monitor != null)
                                  {
                                      return true;
                                  }
                                  CommandSimpleAction act = t.CheckCommandSingle("AlarmbellAction") as CommandSimpleAction;
                                  if (act != null && act.Flag == "Alarmbell") { return true; }
                                  return false;
                              },
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("打水"),
                              Desc = TFMgr.Get("从井里打水。"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_hand",
                              IsVaild = (t,a) => {
                                   // Identified by the def name Well, not by a tag.
                                   BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Working && b.def.Name == "Well";
                              },
                              Act = (t,a)=> {
                                  BuildingThing building = t as BuildingThing;

                                  // Simple actions share the SimpleAction command name, so the
                                  // DrewWater flag is what marks this one. A press finishes it if
                                  // pending and queues a new one otherwise.
                                  CommandSimpleAction act = building.CheckCommandSingle("SimpleAction") as CommandSimpleAction;
                                  if (act != null && act.Flag == "DrewWater") { act.FinishCommand(true); }
                                  else
                                  {
                                      // Queued with a 5-second-style first argument and the
                                      // assemble animation; the flag DrewWater is what IsActed
                                      // later matches.
                                      building.AddSimpleActionCommand(5f,"assemble", TFMgr.Get("打水"), "DrewWater");
                                  }                              
                              },
                              IsActed = (t,a)=> {
                                  // Acted only while a SimpleAction with flag DrewWater exists on
                                  // the building.
                                  BuildingThing building = t as BuildingThing;
                                  CommandSimpleAction act = building.CheckCommandSingle("SimpleAction") as CommandSimpleAction;
                                  if (act != null && act.Flag == "DrewWater") { return true; }
                                  return false;
                              },
                          },

                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("点燃"),
                              Desc = TFMgr.Get("点燃烟花"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_hand",
                              IsVaild = (t,a) => {
                                   // The helper is read with as, and the test rejects a null
                                   // helper and a helper already Runing.
                                   BuildingThing b = t as BuildingThing;
                                   BuildingHelperFirecracker f = b.Helper as BuildingHelperFirecracker;
                                  // Requires Working, the _FIRECRACKER tag and an idle firecracker
                                  // helper.
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("_FIRECRACKER") > 0 && f!=null && !f.Runing;
                              },
                              Act = (t,a)=> {
                                  BuildingThing building = t as BuildingThing;

                                  // Same SimpleAction toggle as the well, keyed on flag
                                  // Firecracker.
                                  CommandSimpleAction act = building.CheckCommandSingle("SimpleAction") as CommandSimpleAction;
                                  if (act != null && act.Flag == "Firecracker") { act.FinishCommand(true); }
                                  else
                                  {
                                      building.AddSimpleActionCommand(5f,"assemble", TFMgr.Get("点燃"), "Firecracker");
                                  }                              
                              },
                              IsActed = (t,a)=> {
                                  // Acted while a SimpleAction flagged Firecracker exists.
                                  BuildingThing building = t as BuildingThing;
                                  CommandSimpleAction act = building.CheckCommandSingle("SimpleAction") as CommandSimpleAction;
                                  if (act != null && act.Flag == "Firecracker") { return true; }
                                  return false;
                              },
                          },
                          //自动放东西
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("放置物品"),
                              Desc = TFMgr.Get("选择一个物品，将其放在置物台上。"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_fangzhiwupin01",
                              IsVaild = (t,a) => {
                                   // Valid for a working building tagged ItemShelf.
                                   BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("ItemShelf") > 0;
                              },
                              IsActed = (t,a) => {
                                  // Acted while a BagCarryItem command exists on the shelf.
                                  return  t.CheckCommandSingle("BagCarryItem", false) != null;
                              },
                              Act = (t,a) => {
                                  // Same toggle as the Zhen entry, but it enters the ItemShelf
                                  // pick mode.
                                  if(t.CheckCommandSingle("BagCarryItem", false) == null){
                                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand,null, false, t, g_emIndividualCommandType.ItemShelf);
                                  }else{
                                      t.RemoveCommand("BagCarryItem", false);
                                  }
                              },
                              GetTargetPos = (t,a) => {
                                  // Returns the pending carry command's position, or null when
                                  // none exists.
                                  CommandBagCarryItem cmd = t.CheckCommandSingle("BagCarryItem", false) as CommandBagCarryItem;
                                  if(cmd == null)
                                  {
                                      return null;
                                  }
                                  return new List<Vector3>(){cmd.Pos};
                              }
                          },
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("丢下物品"),
                              Desc = TFMgr.Get("将置物台上的物品丢下。"),
                              Hide = false,
                              Icon = "res/Sprs/ui/icon_diuxiawupin01",
                              IsVaild = (t,a) => {
                                   // Valid only when the shelf's bag holds at least one item,
                                   // which is also what keeps the index below in range.
                                   BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Working && b.TagData.CheckTag("ItemShelf") > 0 && b.Bag.m_lisItems.Count>0;
                              },

                              Act = (t,a) => {
                                    BuildingThing p = t as BuildingThing;
                                    // Only the first bag item is restored to the world; DropAll
                                    // below then drops every item in the bag.
                                    ItemThing item = p.Bag.m_lisItems[0];
                                    // A shelved item's view can be inactive, so it is reactivated
                                    // before pickup and unhiding.
                                    if (item.View != null)
                                    {
                                         item.View.gameObject.SetActive(true);
                                    }
                                    item.PickUp();
                                    item.SetHide(false);
                                    
                                    // The bag is dropped after the first item is unhidden.
                                    p.Bag.DropAll();
                                    
                                    // The shelf view is told to remove its displayed item.
                                    p.View.SendViewMessage("RemoveItem");
                              }
                          },
                          //迁址
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("移动"),
                              Icon = "res/Sprs/ui/icon_yidong02",
                              Desc = TFMgr.Get("将这个建筑移动到另一个地方，这个命令会在建筑空闲后被执行。"),
                              WorkKind = g_emBehaviourWorkKind.Build,
                              IsVaild = (t,a) => {
                                   // Movable when BePackage is positive and the building is not a
                                   // floor.
                                   BuildingThing b = t as BuildingThing;
                                  // The state must be Plan, or Working or later but not Destroied.
                                  return b.def.Building.BePackage>0 && (b.BuildingState == g_emBuildingState.Plan || (b.BuildingState >= g_emBuildingState.Working && b.BuildingState != g_emBuildingState.Destroied) ) && b.def.Building.IsFloor<=0;
                              },
                              IsActed = (t,a) => {
                                  // Acted while a MoveBuilding command exists, looked up with
                                  // false as the second argument.
                                  return  t.CheckCommandSingle("MoveBuilding", false) != null;
                              },
                              Act = (t,a) => {
                                  // With no pending move, it enters Build mode with the def name,
                                  // stuff def and the thing itself; otherwise it cancels the move.
                                  if(t.CheckCommandSingle("MoveBuilding", false) == null){
                                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build,null, false, t.def.Name,t.StuffDef,t);
                                  }else{
                                      t.RemoveCommand("MoveBuilding", false);
                                  }
                              },
                              GetTargetPos = (t,a) => {
                                  // The target marker is the view position of the thing whose ID
                                  // the move command stores in MoveToID.
                                  CommandMoveBuilding cmd = t.CheckCommandSingle("MoveBuilding", false) as CommandMoveBuilding;
                                  if(cmd == null)
                                  {
                                      return null;
                                  }
                                  return new List<Vector3>(){ThingMgr.Instance.FindThingByID(cmd.MoveToID).ViewPos};
                              }
                          },
                          //重建
                          new ThingUIActionBntBase()
                          {
                              Name = TFMgr.Get("重建"),
                              Icon = "res/Sprs/ui/icon_building01",
                              Desc = TFMgr.Get("重新建造这个建筑。"),
                              WorkKind = g_emBehaviourWorkKind.Build,
                              IsVaild = (t,a) => {
                                   // Only destroyed buildings can be rebuilt.
                                   BuildingThing b = t as BuildingThing;
                                  return b.BuildingState == g_emBuildingState.Destroied;
                              },
                              Act = (t,a) => {                                  
                                  BuildingThing b = t as BuildingThing;
                                  // The state goes back to WaitMats before material needs are
                                  // added; AddMatNeed then runs against the new state.
                                  b.ChangeState( g_emBuildingState.WaitMats);

                                  b.AddMatNeed();                                  
                              }
                          },
                          //拆除
                          new ThingUICommandDefine.ThingUIActionBntCMD("Dismantle")
                          {
                              Name = TFMgr.Get("拆除"),
                              Icon = "res/Sprs/ui/icon_chaichu",
                              Desc = TFMgr.Get("拆除这个建筑。"),
                              WorkKind = g_emBehaviourWorkKind.Build,
                              IsVaild = (t,a) => {
                                   // The constructor's DoAct is replaced by the Act below, while
                                   // CheckActed still reports valid Dismantle commands as acted.
                                   BuildingThing b = t as BuildingThing;
                                  // Allowed for planned buildings and for those at Working or
                                  // later, excluding floors.
                                  return  ( b.BuildingState == g_emBuildingState.Plan || b.BuildingState >= g_emBuildingState.Working) && b.def.Building.IsFloor<=0;
                              },
                              Act = (Thing t,AreaBase a) => {
                                 
                                  BuildingThing b = t as BuildingThing;
                                  ThingDef thingDef = b.def;
                                  // Three cases remove the building at once, with no dismantle
                                  // order: QuickBuild is on, the def costs no stuff and has no
                                  // cost item list, or the building is already Destroied.
                                  if (GameMain.Instance.QuickBuild || (thingDef.Building.BeMade.CostStuffCount <= 0 && thingDef.Building.BeMade.CostItems == null) || b.BuildingState == g_emBuildingState.Destroied)
                                  {
                                      //跳过确认直接拆除(几种情况)1线条不建,2建造阶段完全未材料,3调试模式
                                      ThingMgr.Instance.RemoveThing(b);
                                      return;
                                  }
                                  // Otherwise Dismantle is toggled on the thing.
                                  List<Command> cmdList = t.CheckCommand("Dismantle");
                                  if (cmdList == null || cmdList.Count == 0)
                                  {
                                      //增加额外处理防止BUG卡设计图和工作队列
                                      if (b.ProduceMachine != null && b.ProduceMachine.m_lisProduceList.Count == 0)
                                      {
                                          // Before a dismantle order is added to an idle producer
                                          // (a produce machine with an empty produce list), the
                                          // MakeItem command is removed and the JobMakeItem job
                                          // lock is fixed.
                                          b.RemoveCommand("MakeItem",true);
                                      b.CMDLock.FixNpcJobLock("JobMakeItem");
                                      }
                                      t.AddCommand("Dismantle");
                                  }else{
                                      // A second press cancels the pending dismantle.
                                      t.RemoveCommand("Dismantle");
                                  }
                              }
                          },
                      }
        },
        {
            g_emSelectThingSort.Item,new List<ThingUIActionBntBase>()
            {
                new ThingUIActionBntBase()
                {
                    // Equip-give entry. The player picks one NPC, and an EquipItem command
                    // carrying this item is added to that NPC.
                    Name = TFMgr.Get("装备给与"),
                    Icon = "res/Sprs/ui/icon_zhuangbeidaoju01",
                    Hide = false,
                    Desc = TFMgr.Get("将这个装备给与一个角色，角色会自动前来装备。"),
                    IsVaild =(t,a) => {
                        ItemThing key = t as ItemThing;
                        // The item must be valid with a free count above zero, and must be either
                        // equipment by def or by EquptData, or labelled Esoterica.
                        return key.IsValid && key.FreeCount > 0 && ( key.def.Item.Equip!=null|| key.EquptData!=null|| key.def.Item.Lable == g_emItemLable.Esoterica );},
                    Act = (t,a) => {
                        ItemThing item = (ItemThing)t;
                        // FightFabao and Esoterica items restrict the picker to Disciple rank;
                        // other items use Normal.
                        bool haspractice = t.def.Item.Lable == g_emItemLable.FightFabao || t.def.Item.Lable == g_emItemLable.Esoterica;
                        Wnd_SelectNpc.Instance.Select(npcids => {
                            // Only the first selected ID is used; a null or empty selection does
                            // nothing.
                            if(npcids != null && npcids.Count > 0)
                            {
                                Npc pnpc = ThingMgr.Instance.FindThingByID( npcids[0]) as Npc;
                                // An Esoterica the chosen NPC has already learned is refused with
                                // a message.
                                if((t as ItemThing).IsEsoterica && pnpc.PropertyMgr.Practice.LearnedEsoterical((t as ItemThing).EsotericaID))
                                {
                                    Wnd_Message.Show(String.Format(TFMgr.Get("{0}已经学过这本秘籍了"),pnpc.GetName()), 1, null, false);
                                    return;
                                }
                                // An NPC with no free matching slot, reported as
                                // g_emEquipType.None, is refused with a message.
                                if(pnpc.CheckEquipCell(item) == g_emEquipType.None)
                                {
                                    Wnd_Message.Show(String.Format(TFMgr.Get("{0}没有对应的装备槽位了"),pnpc.GetName()), 1, null, false);
                                    return;
                                }
                                // The command is added by looking the ID up again and passing the
                                // item as the command parameter.
                                ThingMgr.Instance.FindThingByID( npcids[0]).AddCommand("EquipItem",item);
                            }

                            
                        }, haspractice ? g_emNpcRank.Disciple : g_emNpcRank.Normal,1,1);
                    },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("食用给与"),
                    Icon = "res/Sprs/ui/icon_shiyong01",
                    Hide = false,
                    Desc = TFMgr.Get("将这个物品给与一个角色，角色会自动前来食用。"),
                    IsVaild = (t,a) => {
                        // Valid for a valid, edible item with a free count above zero.
                        ItemThing key = t as ItemThing;
                        return key.IsValid && key.FreeCount > 0 && key.EatAble();
                    },
                    Act = (t,a) => {
                        ItemThing item = (ItemThing)t;
                        // The single chosen NPC of Normal rank gets an EatItem command carrying
                        // this item.
                        Wnd_SelectNpc.Instance.Select(npcids => {
                            if (npcids != null && npcids.Count > 0)
                            {
                                Npc pnpc = ThingMgr.Instance.FindThingByID(npcids[0]) as Npc;
                                ThingMgr.Instance.FindThingByID(npcids[0]).AddCommand("EatItem", item);
                            }
                        }, g_emNpcRank.Normal, 1, 1);
                    },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("归阵"),
                    Icon = "res/Sprs/ui/icon_lianbao01",
                    Hide = false,
                    Desc = TFMgr.Get("搬运这个法宝并将其放置到阵法之中。"),
                    IsVaild =(t,a) => {
                        // Needs at least one Zhen-tagged building in the warehouse, and the item
                        // must be a FightFabao with a free count.
                        ItemThing key = t as ItemThing;
                        return World.Instance.Warehouse.GetBuildingCountByTag("Zhen") > 0 && key.IsValid && key.FreeCount > 0 && key.def.Item.Lable == g_emItemLable.FightFabao;},
                    IsActed = (t,a) => {
                        // Acted while a ZhenCarry command exists on the item.
                        return  t.CheckCommandSingle("ZhenCarry", false) != null;
                    },
                    Act = (t,a) => {
                        ItemThing item = (ItemThing)t;
                        Command cmd = item.CheckCommandSingle("ZhenCarry");
                        // With no ZhenCarry command, it asks the Zhen building found from the
                        // item's key to request one unit of this item. If a command exists, it is
                        // finished instead.
                        if(cmd == null)
                        {
                            // FindBuilding searches for a Zhen building with 9999 as its range
                            // argument; a null result leaves nothing queued.
                            BuildingThing building =World.Instance.map.Things.FindBuilding( null, 9999, "Zhen", item.Key);
                            if(building != null)
                            {
                                building.Bag.AddBegItem(t as ItemThing, 1, "ZhenCarry");
                            }
                        }else
                        {
                            // Finishing the existing command is the cancel half of the toggle.
                            cmd.FinishCommand(true);
                        }
                    },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("放置"),
                    Icon = "res/Sprs/ui/icon_fangzhiwupin01",
                    Hide = false,
                    Shift = true,
                    Desc = TFMgr.Get("将物品的一个单位放置到置物台上。"),
                    IsVaild =(t,a) => {
                        // Valid for any valid item with a free count.
                        ItemThing key = t as ItemThing;
                        return key.IsValid && key.FreeCount > 0;},
                    IsActed = (t,a) => {
                        // Acted while a PutCarry command exists, looked up with true as the second
                        // argument.
                        return  t.CheckCommandSingle("PutCarry", true) != null;
                    },
                    Act = (t,a) => {
                        ItemThing item = (ItemThing)t;
                        Command cmd = item.CheckCommandSingle("PutCarry", true);
                        // Shift is set on this entry, and holding LeftShift opens the pick mode
                        // even when a PutCarry command already exists, so another target can be
                        // added; without Shift a pending command is finished.
                        if(cmd == null || Input.GetKey(KeyCode.LeftShift))
                        {
                            UIMainMenuListDef_Data ui = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_fangzhiwupin01"};
                            // ShelfMove mode is entered with the true flag and the item as target.
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand,ui, true, item,g_emIndividualCommandType.ShelfMove);
                        }else{
                            cmd.FinishCommand(true);
                        }
                    },
                    GetTargetPos = (t,a) => {
                        ItemThing item = (ItemThing)t;
                        List<Vector3> rs = new List<Vector3>();
                        // Every PutCarry command is gathered, not just one, so several pending
                        // placements each contribute a marker.
                        List<Command> cmds = item.CheckCommand("PutCarry", true);
                        if(cmds != null) cmds.ForEach(cmd=>{
                            // Commands whose m_bValid is false are skipped, and a target ID that
                            // no longer resolves adds nothing.
                            if(cmd != null && cmd.m_bValid){
                                var ccmd = cmd as CommandCarry;
                                var nthg = ThingMgr.Instance.FindThingByID( ccmd.TargetID);
                                if(nthg != null)
                                {
                                    rs.Add(nthg.ViewPos);
                                }
                            }
                        });
                        // An empty result is returned as null, matching the other GetTargetPos
                        // delegates that return null when there is nothing to show.
                        return rs.Count == 0?null:rs;
                    }
                },
                //熔炼指令
                new ThingUICommandDefine.ThingUIActionBntCMD("Melting")
                {
                    Name = TFMgr.Get("熔炼"),
                    Desc = TFMgr.Get("内门弟子将会尝试将这个物品熔炼为灵石。\n每500灵气可以熔炼为一个灵石。 如果是法宝，则法宝的品阶越高，熔炼出的灵石越多。"),
                    Icon = "res/Sprs/ui/icon_ronglian01",
                    IsVaild = (t,a) => {
                        // Uses the constructor's DoAct toggle on Melting. The item must be
                        // actable, and the school must exist.
                        ItemThing item = t as ItemThing;
                        if(!item.Actable)return false;
                        if (!SchoolMgr.Instance.Created)return false;
                        return true;
                    },
                },
                //安装
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("安装"),
                    Icon = "res/Sprs/ui/icon_zhuangbeidaoju01",
                    Hide = false,
                    Desc = TFMgr.Get("将这个建筑安装到地上。"),
                    IsVaild = (t,a) => {
                        // PackBuilding holds the ID of the packed building; zero or less means the
                        // item is not a packed building.
                        ItemThing item = t as ItemThing;
                        return item.IsValid && item.FreeCount > 0 && item.PackBuilding > 0;},
                    IsActed = (t,a) => {
                        // Acted while a MoveBuilding command exists on the item.
                        return  t.CheckCommandSingle("MoveBuilding", true) != null;
                    },
                    Act = (t,a) => {
                        ItemThing item = (ItemThing)t;
                        if(t.CheckCommandSingle("MoveBuilding", true) == null){
                            // A packed ID that no longer resolves shows a message and removes the
                            // item itself, without opening Build mode.
                            Thing thing = ThingMgr.Instance.FindThingByID( item.PackBuilding);
                            if(thing == null)
                            {
                                Wnd_Message.Show(TFMgr.Get("这个道具似乎已经损坏了"));
                                ThingMgr.Instance.RemoveThing(item , false);
                                return;
                            }
                            // Build mode receives the packed building's def, its stuff def, the
                            // building and the item, so both ends of the move are known.
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build,null, false, thing.def.Name,thing.StuffDef,thing,item);

                        }else{
                            t.RemoveCommand("MoveBuilding", false);
                        }
                    },
                    GetTargetPos = (t,a) => {
                        // The marker is the view position of the thing stored in MoveToID.
                        CommandMoveBuilding cmd = t.CheckCommandSingle("MoveBuilding", true) as CommandMoveBuilding;
                        if(cmd == null)
                        {
                            return null;
                        }
                        return new List<Vector3>(){ThingMgr.Instance.FindThingByID(cmd.MoveToID).ViewPos};
                    },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("禁用"),
                    Icon = "res/Sprs/ui/icon_jinyongwupin01",
                    Hide = false,
                    Desc = TFMgr.Get("禁用这个物品,小人不会对其发起主动交互。"),
                    IsVaild = (t,a)=>{
                        // Valid for any valid item.
                        ItemThing item = t as ItemThing;
                        return item.IsValid;
                    },
                    IsActed =(t,a)=>{
                        ItemThing item = t as ItemThing;
                        // Acted means disabled, the inverse of Actable.
                        return !item.Actable;
                    },
                    Act = (t,a)=>{
                        ItemThing item = t as ItemThing;
                        if(item == null)
                        {
                            return;
                        }
                        // A press flips Actable and then calls FixItem on the same item.
                        item.SetActable(!item.Actable);
                        item.FixItem();
                    }
                },
            }
        },
        {
            g_emSelectThingSort.Plant,new List<ThingUIActionBntBase>()
            { 
                //开采指令
                new ThingUICommandDefine.ThingUIActionBntCMD("Mine")
                {
                    // Mining toggle through DoAct; only Mine-kind plants with GrowProgress above
                    // zero and the Dig harvest tag qualify.
                    Name = TFMgr.Get("开采"),
                    Desc = TFMgr.Get("开采这个矿石"),
                    Icon = "res/Sprs/ui/icon_kaicai02",
                    WorkKind = g_emBehaviourWorkKind.Mine,
                    IsVaild = (t,a) => {
                        PlantThing plant = t as PlantThing;
                        if(plant.def.Plant.Kind != g_emPlantKind.Mine)
                        {
                            return false;
                        }
                        return plant.GrowProgress>0 && plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Dig);
                    },
                },
                //收获指令
                new ThingUICommandDefine.ThingUIActionBntCMD("Harvest",null,new List<string>{ "Cutoff"})
                {
                    // Harvest toggle linked to Cutoff, so adding Harvest removes any pending
                    // Cutoff.
                    Name = TFMgr.Get("收获"),
                    Desc = TFMgr.Get("收获这个植物"),
                    Icon = "res/Sprs/ui/icon_shouhuo02",
                    WorkKind = g_emBehaviourWorkKind.Plant,
                    IsVaild = (t,a) => {
                        PlantThing plant = t as PlantThing;
                        if(!plant.IsAlive )
                        {
                            return false;
                        }
                        // HarvestProgress must be above 50, so 50 itself is not enough, and the
                        // def needs at least one of three harvest tags.
                        return plant.HarvestProgress > 50 && (plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Harvest) || plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.SquatCollection) || plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.StandCollection) );
                    },
                },
                //砍伐指令
                new ThingUICommandDefine.ThingUIActionBntCMD("Log",false,new List<string>{ "Harvest"})
                {
                    // Logging toggle linked to Harvest; adding Log clears a pending Harvest.
                    Name = TFMgr.Get("砍伐"),
                    Desc = TFMgr.Get("砍伐这棵树木"),
                    Icon = "res/Sprs/ui/icon_kanfa02",
                    WorkKind = g_emBehaviourWorkKind.Cutoff,
                    IsVaild = (t,a) => {
                        PlantThing plant = t as PlantThing;
                        // A plant already in HarvestedDie cannot be logged.
                        if (plant.PlantState == g_emPlantState.HarvestedDie) return false;
                        return plant.GrowProgress>0 && plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Cut);
                    },
                },
                //移除指令
                new ThingUICommandDefine.ThingUIActionBntCMD("Cutoff",true,new List<string>{ "Harvest"})
                {
                    // Removal toggle linked to Harvest; Mine and Object plants are excluded first.
                    Name = TFMgr.Get("移除"),
                    Desc = TFMgr.Get("移除这个植物"),
                    Icon = "res/Sprs/ui/icon_gechu02",
                    WorkKind = g_emBehaviourWorkKind.Cutoff,
                    IsVaild = (t,a) => {
                        PlantThing plant = t as PlantThing;
                        if(plant.def.Plant.Kind == g_emPlantKind.Mine || plant.def.Plant.Kind == g_emPlantKind.Object)
                        {
                            return false;
                        }
                        // Here && binds tighter than ||. A plant qualifies when it has grown and
                        // lacks the Cut tag, or when it is in HarvestedDie. Example: a dead
                        // harvested plant with a Cut tag still qualifies through the second case.
                        return plant.GrowProgress>0 && !plant.def.Harvest.CheckHarvestTag(g_emHarvestTag.Cut) || plant.PlantState == g_emPlantState.HarvestedDie;
                    },
                },
            }
        },
        {
            g_emSelectThingSort.StorageSpace,new List<ThingUIActionBntBase>()
            {
                        new ThingUIActionBntBase()
                        {
                            // Opens the storage filter window for the selected area. With no
                            // IsVaild set here, validity rests on the base class default.
                            Name = TFMgr.Get("仓库筛选"),
                            Desc = TFMgr.Get("修改仓库储存类型"),
                            Icon = "res/Sprs/ui/icon_dakai01",
                            Act = (t,a)=> {
                                // The area is cast directly to AreaStorage.
                                Wnd_StorageArea.Instance.Select((AreaStorage)a);
                            }
                },
                new ThingUIActionBntBase()
                {
                            Name = TFMgr.Get("重新整理"),
                            Desc = TFMgr.Get("重新整理仓库"),
                            Icon = "res/Sprs/ui/icon_hand",
                            Act = (t,a)=> {
                                (a as AreaStorage).CleanExcludeItems(true);
                            }
                },
                        new ThingUIActionBntBase()
                        {
                            Name = TFMgr.Get("删除区域"),
                            Desc = TFMgr.Get("删除这个区域"),
                            Hide = true,
                            Icon = "res/Sprs/ui/icon_shanchuquyu01",
                            IsVaild = (t,a) => {
                                // Delete is valid only when the area still has grids.
                                return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                                },
                            Act = (t,a)=> {
                                // Removes every grid from the area.
                                a.RemoveAllGrid();
                            }
                        }}
        },
        {
            g_emSelectThingSort.PlantSpace,new List<ThingUIActionBntBase>()
            {
                new ThingUIActionBntBase()
                {
                            // Debug growth slider, valid only while QuickBuild is on.
                            Name = TFMgr.Get("生长程度"),
                            Desc = TFMgr.Get("设置种植植物的生长程度"),
                            Icon = "res/Sprs/ui/icon_what",
                            IsVaild = (t,a) => {return GameMain.Instance.QuickBuild;},
                            Act = (t,a)=> {
                                // The slider callback applies the value to every plant standing in
                                // the area's spaces; empty spaces and non-plant things are
                                // skipped.
                                Wnd_Message.ShowSlider(TFMgr.Get("选择生长程度"),2, v => {
                                    AreaPlant b = a as AreaPlant;
                                    if (b.m_lisSpace != null)
                                    {
                                        foreach (SpaceThing spaceThing in b.m_lisSpace)
                                        {
                                            if (spaceThing != null)
                                            {
                                                PlantThing p = spaceThing.CurThing as PlantThing;
                                                if (p != null)
                                                {
                                                    // One slider value drives both stages. GrowProgress
                                                    // is capped at 100, and the part above 100 becomes
                                                    // HarvestProgress, clamped to 0 to 100. Example: 150
                                                    // gives grow 100 and harvest 50; 60 gives grow 60
                                                    // and harvest 0.
                                                    p.GrowProgress = Mathf.Min(100,v);
                                                    p.HarvestProgress = Mathf.Clamp( (v - 100),0,100);
                                                    
                                                    // Texture and size are refreshed after both progress
                                                    // values change.
                                                    p.UpdateTex();
                                                    p.UpdateSize();
                                                }
                                            }
                                        }
                                    }
                                },true,(v)=>{
                                   // The label formatter repeats the callback's split of the value
                                   // into growth and harvest progress, using 200 as the slider's
                                   // last argument.
                                   return string.Format( TFMgr.Get("生长度:{0:P0} 成熟度:{1:P0}"), Mathf.Min(100,v)/100,Mathf.Clamp( (v - 100),0,100)/100f);},200);
                                      
                            }
                        },
                        new ThingUIActionBntBase()
                        {
                            Flag = "PlantArea",
                            Name = TFMgr.Get("种植物"),
                            Desc = TFMgr.Get("设置种植植物"),
                            Icon = "res/Sprs/ui/icon_what",
                            Act = (t,a)=> {
                                // The plant choices come from the current map biome's PlantGroup
                                // filtered by the area def name.
                                Wnd_SelectThing.Instance.Select( BiomenMgr.Instance.GetPlantFromGroup(  WorldMgr.Instance.curWorld.map.Biomedef.PlantGroup,a.def.Name), rs=>{
                                    // An empty reply or the same plant name as before does
                                    // nothing.
                                    if(!String.IsNullOrEmpty(rs) && rs != (a as AreaPlant).PlantName)
                                    {
                                        (a as AreaPlant).PlantName = rs;
                                        // While NewBee is on, picking Wheat or MagicHerb finishes
                                        // the matching teach task by ID.
                                        if(World.Instance.NewBee && rs == "Wheat")
                                        {
                                            TeachMgr.Instance.FinishTask(3);
                                        }
                                        if (World.Instance.NewBee && rs == "MagicHerb")
                                        {
                                            TeachMgr.Instance.FinishTask(12);
                                        }
                                        // In QuickBuild, every grid of the area is replanted at
                                        // once instead of waiting for sowing.
                                        if(GameMain.Instance.QuickBuild)
                                        {
                                            //种植调试模式
                                            foreach(int grid in a.m_lisGrids)
                                            {
                                                // Any existing plant on the grid is removed before a
                                                // new one is placed.
                                                Thing oldthing =  World.Instance.map.Things.GetThingAtGrid(grid, g_emThingType.Plant);
                                                if(oldthing != null)
                                                {
                                                    ThingMgr.Instance.RemoveThing(oldthing,false,false);
                                                }
                                                if(!String.IsNullOrEmpty(rs))
                                                {
                                                    TerrainDef tdef = World.Instance.map.Terrain.GetTerrain(grid);
                                                    ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Plant, rs);
                                                    // A new plant is added only where the terrain
                                                    // accepts the def's SowPlaceKind; grids that fail
                                                    // stay empty after the removal above.
                                                    if(tdef. CheckVaild((def.Plant.SowPlaceKind)))
                                                    {
                                                        ThingMgr.Instance.AddPlantThing(grid, rs, World.Instance.map);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }, TFMgr.Get("选择种植物"),g_emThingType.Plant);
                            }
                        },
                        new ThingUIActionBntBase()
                        {
                            Name = TFMgr.Get("删除区域"),
                            Desc = TFMgr.Get("删除这个区域"),
                            Hide = true,
                            Icon = "res/Sprs/ui/icon_shanchuquyu01",
                            IsVaild = (t,a) => {
                                // Same delete rule as the storage area.
                                return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                                },
                            Act = (t,a)=> {
                                a.RemoveAllGrid();
                            }
                        }}
        },
        {
            g_emSelectThingSort.TangSpace,new List<ThingUIActionBntBase>()
            {
                        new ThingUIActionBntBase()
                        {
                            // Tang assignment for the area, through a list of tang names.
                            Flag = "TangArea",
                            Name = TFMgr.Get("归属分堂"),
                            Desc = TFMgr.Get("指定归属"),
                            Icon = "res/Sprs/ui/xrui_bg42",
                            Act = (t,a)=> {
                                AreaTang tangarea = a as AreaTang;
                                // Names are added in Tangs order, so a selected index maps
                                // straight back into Tangs; the two lists must stay aligned.
                                List<string> datas = new List<string>();
                                foreach (var tang in SchoolMgr.Instance.Tangs)
                                {
                                    datas.Add(tang.Name);
                                }
                                Wnd_SelectCommon.Instance.Select(datas , rs => {
                                    // A non-null empty selection means clearing: an area bound to
                                    // a tang is unbound by passing null.
                                    if(rs != null && rs.Count == 0)
                                    {
                                        if(tangarea.BindTang>0)
                                        {
                                            SchoolMgr.Instance.BingTangArea(tangarea.BindTang , null);
                                        }
                                    }else if (rs != null)
                                    {
                                        // The first selected index picks the tang.
                                        SchoolMgr.Tang tang = SchoolMgr.Instance.Tangs[rs[0]];
                                        // If the tang already owns another area, a confirm dialog
                                        // runs first, and only the reply "1" rebinds it.
                                        if (tang.Area > 0 && tang.Area != tangarea.ID)
                                        {
                                            Wnd_Message.Show(string.Format(TFMgr.Get("{0}已经拥有一块区域了，要替换吗？"), tang.Name),2, ok =>
                                        {
                                            if (ok == "1")
                                            {
                                                SchoolMgr.Instance.BingTangArea(tang.Id, tangarea);
                                            }
                                        },true);
                                        }
                                        else
                                        {
                                            // A tang with no area, or already owning this one, is
                                            // bound directly.
                                            SchoolMgr.Instance.BingTangArea(tang.Id, tangarea);
                                        }
                                    }
                                },0,1,new List<int>(){SchoolMgr.Instance.Tangs.FindIndex(tang => {return tang.Id == tangarea.BindTang;})},null, null, null, TFMgr.Get("请选择归属"), (item,i)=>
                                {
                                    // Row renderer. The icon comes from the tang's mastery def,
                                    // with a fixed fallback path when none exists.
                                    SchoolMgr.Tang tang = SchoolMgr.Instance.Tangs[i];
                                    TangMasteryDef def = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);

                                    if (def != null) { item.icon = def.Icon; }
                                    else
                                    {
                                        item.icon = "Res/Sprs/ui/xrui_bg42";
                                    }

                                    // The tooltip shows the tang name, the master's name or a none
                                    // label, and the mastery name and description, or empty when
                                    // there is no def.
                                    Thing thing = ThingMgr.Instance.FindThingByID(tang.Master);
                                    item.tooltips = string.Format(TFMgr.Get("{0}\n堂主：{1}\n\n专精：{2}\n{3}"),
                                        tang.Name, thing == null ? TFMgr.Get("无") : thing.GetName(), def == null ? TFMgr.Get("无") : def.DisplayName, def == null ? "" : def.Desc);
                                });
                            }
                        },
                        new ThingUIActionBntBase()
                        {
                            Name = TFMgr.Get("删除区域"),
                            Desc = TFMgr.Get("删除这个区域"),
                            Hide = true,
                            Icon = "res/Sprs/ui/icon_fentang02",
                            IsVaild = (t,a) => {
                                // Same delete rule as the other areas.
                                return a.m_lisGrids != null && a.m_lisGrids.Count > 0;
                                },
                            Act = (t,a)=> {
                                // Removes every grid from the tang area.
                                a.RemoveAllGrid();
                            }
                        }}
        },
        {
            g_emSelectThingSort.Npc, new List<ThingUIActionBntBase>()
            {
                ////晋升内门
                new ThingUIActionBntBase()
                {
                    // Promotion entry; Act hands the NPC to SchoolMgr.UpNpc2Disciple.
                    Name = TFMgr.Get("晋升内门"),
                    Desc = TFMgr.Get("将这个筑基成功的弟子晋升到内门"),
                    Icon = "res/Sprs/ui/icon_neimen",
                    IsVaild = (t,a) => {
                        Npc n = t as Npc;
                        // The NPC must be a living, player-owned, non-visitor non-disciple that
                        // can act. IsZhuJi must be set, SchoolMgr.Practice must be on, and
                        // IsWaitReceive must be false.
                        return  !n.IsDeath && n.IsPlayerThing && n.CanDoAction && !n.IsVistor && !n.IsDisciple &&   n.PropertyMgr.Practice.IsZhuJi   && SchoolMgr.Instance.Practice && !n.PropertyMgr.Practice.IsWaitReceive();
                                    },
                    Act = (Thing t,AreaBase a) =>{
                        SchoolMgr.Instance.UpNpc2Disciple(t as Npc);
                    },
                },
                ////突破
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("突破"),
                    Desc = TFMgr.Get("突破瓶颈"),
                    Icon = "res/Sprs/ui/icon_tupo01",
                    IsVaild = (t,a) => {
                        // Visitors, non-player NPCs and NPCs that cannot do magic are rejected;
                        // beyond that, TouchNeck alone decides.
                        Npc npc = t as Npc;
                        if(npc.IsVistor || !npc.IsPlayerThing || ! npc.CanDoMagic())
                        {
                            return false;
                        }
                        return npc.PropertyMgr.Practice.TouchNeck;
                    },
                    Act = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Opens the BrokenNeck window for the NPC instead of issuing a command.
                        Wnd_BrokenNeck.Instance.ShowOrUpdate((t as Npc));
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // The marker comes from a pending BrokenNeck command's position, or null
                        // when none exists.
                        CommandBrokenNeck neck = npc.CheckCommandSingle("BrokenNeck", false) as CommandBrokenNeck;
                        if(neck == null)
                        {
                            return null;
                        }
                        return new List<Vector3>(){neck.Pos};
                    }
                },
                ////叫醒
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("叫醒"),
                    Desc = TFMgr.Get("尝试叫醒这个人"),
                    Icon = "res/Sprs/ui/icon_jiaoxing01",
                    IsVaild = (t,a) => {
                        // Only sleeping player non-visitors in Normal health can be woken.
                        Npc npc = t as Npc;
                        return npc.IsPlayerThing && !npc.IsVistor && npc.IsSleeping && npc.HealthState == g_emNpcHealthState.Normal;
                    },
                    Act = (t,a) => {
                        Npc npc = t as Npc;
                        // The current job is interrupted first, then a modifier is added.
                        npc.JobEngine.InterruptJob("WeakUp", true);
                        npc.AddModifier("SysCallUp", 1);
                    },
                },
                ////装备道具
                new ThingUIActionBntBase()
                {
                            Name = TFMgr.Get("装备道具"),
                            Desc = TFMgr.Get("装备或者替换一个道具"),
                            Shift = true,
                            Icon = "res/Sprs/ui/icon_zhuangbeidaoju01",
                            IsVaild = (t,a) =>{
                                // A pending EquipItem command makes the entry valid before any
                                // other check, so the button stays usable for cancelling even
                                // after the NPC stops meeting the rest.
                                Npc npc = t as Npc;
                                if(npc.CheckCommandSingle("EquipItem") != null)
                                {
                                    return true;
                                }
                                // Otherwise the NPC must be able to act, be of the Wisdom race,
                                // and be neither visitor, puppet nor zombie.
                                if(!npc.CanDoAction ||  npc.Race.RaceType != g_emNpcRaceType.Wisdom  || npc.IsVistor || npc.IsPuppet || npc.IsZombie)
                                {
                                    return false;
                                }
                                return npc.IsPlayerThing && !npc.IsDeath && npc.IsValid;
                            },
                            Act = (Thing t,AreaBase a) =>
                            {
                                Npc nt = t as Npc;
                                Command cmd = nt.CheckCommandSingle("EquipItem");
                                // With Shift set, holding LeftShift always opens the pick mode to
                                // add another item; without it, a pending EquipItem command is
                                // finished.
                                if(cmd == null || Input.GetKey(KeyCode.LeftShift))
                                        {
                                            UIMainMenuListDef_Data md = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_zhuangbeidaoju01"};
                                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand,md, true  , nt, g_emIndividualCommandType.EquipItem);
                                        }else{
                                            cmd.FinishCommand(true);
                                        }
                            },
                            IsActed =(t,a) =>{
                                Npc npc = t as Npc;
                                return npc.CheckCommandSingle("EquipItem") != null;
                            },
                            GetTargetPos = (Thing t,AreaBase a) => {
                                Npc npc = t as Npc;
                                // Collects the positions of all EquipItem commands with m_bValid
                                // set. It returns null when none exist, but an empty list when
                                // they all fail m_bValid.
                                List<Command> cmds = npc.CheckCommand("EquipItem");
                                if(cmds == null || cmds.Count == 0)
                                {
                                    return null;
                                }
                                List<Vector3> rs = new List<Vector3>();
                                cmds.ForEach(cmd => {
                                    if(cmd != null && cmd.m_bValid)
                                    {
                                        rs.Add(cmd.Pos);
                                    }
                                });return rs;
                            }
                },
                ////食用道具
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("食用"),
                    Desc = TFMgr.Get("选择并食用一个道具。\n角色会自动食用食物"),
                    Shift = true,
                    Icon = "res/Sprs/ui/icon_shiyong01",
                    IsVaild = (t,a) =>{
                        // Net rule: valid only for player NPCs that are valid, can act, and are
                        // none of corpse, visitor, puppet or zombie. The final line is reached
                        // only after CanDoAction is already true.
                        Npc npc = t as Npc;
                        if(!npc.IsValid || npc.IsCorpse || npc.IsVistor || !npc.CanDoAction || npc.IsPuppet || npc.IsZombie)
                        {
                            return false;
                        }
                        if(npc.IsPlayerThing)
                        {
                            return true;
                        }
                        return !npc.CanDoAction;
                        },
                    Act = (Thing t,AreaBase a) =>
                    {
                        Npc nt = t as Npc;
                        // Same Shift toggle as equipping, on the EatItem command.
                        Command cmd = nt.CheckCommandSingle("EatItem");
                        if(cmd == null || Input.GetKey(KeyCode.LeftShift))
                        {
                            UIMainMenuListDef_Data uimenuDef = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_shiyong01"};
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uimenuDef,true, nt,g_emIndividualCommandType.EatItem);
                        }else{
                            cmd.FinishCommand(true);
                        }
                    },
                    IsActed = (t,a) =>{
                        Npc npc = t as Npc;
                        return npc.CheckCommandSingle("EatItem") != null;
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Same position gathering as equipping, over EatItem commands.
                        List<Command> cmds = npc.CheckCommand("EatItem");
                        if(cmds == null || cmds.Count == 0)
                        {
                            return null;
                        }
                        List<Vector3> rs = new List<Vector3>();
                        cmds.ForEach(cmd => {
                            if(cmd != null && cmd.m_bValid)
                            {
                                rs.Add(cmd.Pos);
                            }
                        });return rs;
                    }
                },
                ////喂食道具
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("喂食"),
                    Desc = TFMgr.Get("选择一个道具,其他角色会将其喂给此角色。"),
                    Icon = "res/Sprs/ui/icon_shiyong01",
                    Shift = true,
                    IsVaild = (t,a) =>{
                        // The inverse of the eat entry on CanDoAction: only NPCs that cannot act,
                        // and are valid and not corpse, puppet or zombie, pass. Player or not, the
                        // rest then returns true.
                        Npc npc = t as Npc;
                        if(!npc.IsValid ||npc.IsCorpse  || npc.CanDoAction || npc.IsPuppet || npc.IsZombie)
                        {
                            return false;
                        }
                        if(npc.IsPlayerThing)
                        {
                            return true;
                        }
                        return !npc.CanDoAction;
                        },
                    Act = (Thing t,AreaBase a) =>
                    {
                        Npc nt = t as Npc;
                        // Act matches the eat entry and queues EatItem on the fed NPC itself; the
                        // eat and feed buttons differ only in which NPCs they accept.
                        Command cmd = nt.CheckCommandSingle("EatItem");
                        if(cmd == null || Input.GetKey(KeyCode.LeftShift))
                        {
                            UIMainMenuListDef_Data uimenuDef = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_shiyong01"};
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uimenuDef,true, nt,g_emIndividualCommandType.EatItem);
                        }else{
                            cmd.FinishCommand(true);
                        }
                    },
                    IsActed = (t,a) =>{
                        Npc npc = t as Npc;
                        return npc.CheckCommandSingle("EatItem") != null;
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Positions of valid EatItem commands, as in the eat entry.
                        List<Command> cmds = npc.CheckCommand("EatItem");
                        if(cmds == null || cmds.Count == 0)
                        {
                            return null;
                        }
                        List<Vector3> rs = new List<Vector3>();
                        cmds.ForEach(cmd => {
                            if(cmd != null && cmd.m_bValid)
                            {
                                rs.Add(cmd.Pos);
                            }
                        });return rs;
                    }
                },
                ////收留客人
                new ThingUICommandDefine.ThingUIActionBntCMD("WalkerAccept",true)
                {
                    Name = TFMgr.Get("收留"),
                    Desc = TFMgr.Get("留下这个角色"),
                    Icon = "res/Sprs/ui/icon_bangzhu01",
                    IsVaild = (t,a) => {
                        // Accept entry for Joiner-rank NPCs with HelperType 2 or 3 that can act
                        // and carry WaitHelping.
                        Npc npc = t as Npc;
                        int ret = npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
                        return npc.Rank == g_emNpcRank.Joiner && (ret == 2 || ret == 3) && npc.CanDoAction  && npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                    },
                    Act = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        string cmdName = "WalkerAccept";
                        // Act replaces DoAct. A pending WalkerAccept is removed; otherwise a
                        // capacity check runs before adding.
                        List<Command> cmds = t.CheckCommand(cmdName);
                        if(cmds != null && cmds.Count > 0)
                        {
                            t.RemoveCommand(cmdName);
                        }else
                        {
                              int ret = npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
                            // HelperType 3 skips the cap. For the others, current members plus
                            // those waiting to be accepted must stay below the level's maximum.
                            // Example: a maximum of 20 with 18 members and 2 waiting gives 20,
                            // which is blocked.
                            if(ret != 3 && SchoolMgr.Instance.GetNpcCount() + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitAccept) >= GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level))
                            {
                                Wnd_Message.Show( string.Format(TFMgr.Get("门派弟子数量达到上限:{0}。\n你可以扩大门派规模或者将其他弟子踢出门派。"),GameDefine.GetSchoolMaxNpc( SchoolMgr.Instance.Level)), 1, null, false);
                                return;
                            }
                            if(cmds == null || cmds.Count == 0)
                            {
                                // The command is added only after the cap check passes.
                                t.AddCommand(cmdName);
                            }
                        }
                    },
                },
                new ThingUICommandDefine.ThingUIActionBntCMD("WalkerHelp",true)
                {
                    Name = TFMgr.Get("帮助"),
                    Desc = TFMgr.Get("为他提供帮助"),
                    Icon = "res/Sprs/ui/icon_bangzhu01",
                    IsVaild = (t,a) => {
                        // Help toggle through DoAct, for Joiners with HelperType 1 that can act.
                        Npc npc = t as Npc;
                        int ret = npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType);
                        return npc.Rank == g_emNpcRank.Joiner && ret == 1 && npc.CanDoAction;
                    },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("请教"),
                    Desc = TFMgr.Get("请教神秘人。"),
                    Icon = "res/Sprs/ui/icon_bangzhu01",
                    IsVaild = (t,a) => {
                        // Valid for NPCs that can act and carry FLAG_ISTEACHER.
                        Npc npc = t as Npc;
                        if(!npc.CanDoAction || !npc.HasSpecialFlag( g_emNpcSpecailFlag.FLAG_ISTEACHER))
                        {
                            return false;
                        }
                        return true;
                    },
                    Act = (t,a) => {
                        Npc npc = t as Npc;
                        // SimpleAction toggle keyed on flag NeedTeach, the same pattern as the
                        // well.
                        CommandSimpleAction act = npc.CheckCommandSingle("SimpleAction") as CommandSimpleAction;
                        if (act != null && act.Flag == "NeedTeach") { act.FinishCommand(true); }
                        else
                        {
                            npc.AddSimpleActionCommand(5f,"ksXL", TFMgr.Get("请教"), "NeedTeach");
                        }  
                    },
                    IsActed = (t,a) => {
                        Npc npc = t as Npc;
                        // Acted while a SimpleAction flagged NeedTeach exists.
                        CommandSimpleAction act = npc.CheckCommandSingle("SimpleAction") as CommandSimpleAction;
                        if (act != null && act.Flag == "NeedTeach") { return true; }
                        return false;
                    },
                },
                new ThingUICommandDefine.ThingUIActionBntCMD("WalkerPersuade",true)
                {
                    Name = TFMgr.Get("劝说"),
                    Desc = TFMgr.Get("试着劝说这个人留在门派"),
                    Icon = "res/Sprs/ui/icon_quanshuo01",
                    IsVaild = (t,a) => {
                        // Valid for a Joiner with HelperType 1, or any visitor, when the NPC can
                        // also act and carries WaitHelping.
                        Npc npc = t as Npc;
                        return (npc.Rank == g_emNpcRank.Joiner && npc.CheckSpecialFlag(g_emNpcSpecailFlag.HelperType) == 1 || npc.IsVistor)  && npc.CanDoAction  && npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                    },
                    Act = (Thing t,AreaBase a) => {
                        Npc tnpc = t as Npc;
                        string CommandName = "WalkerPersuade";
                        // Act replaces DoAct. A pending WalkerPersuade is removed; otherwise the
                        // capacity checks run, then a persuader is picked.
                        List<Command> cmds = t.CheckCommand(CommandName);
                        if(cmds != null && cmds.Count > 0)
                        {
                            t.RemoveCommand(CommandName);
                        }else
                        {
                            // Same member cap as accepting, with no exemption.
                            if(SchoolMgr.Instance.GetNpcCount() + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitAccept) >= GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level))
                            {
                                Wnd_Message.Show( string.Format(TFMgr.Get("门派弟子数量达到上限:{0}。\n你可以扩大门派规模或者将其他弟子踢出门派。"),GameDefine.GetSchoolMaxNpc( SchoolMgr.Instance.Level)), 1, null, false);
                                return;
                            }

                            // A target that is already a disciple also needs room under the
                            // disciple cap, counting disciples plus those waiting to be received.
                            if(tnpc.IsDisciple && SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple) + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitReceive) >= SchoolMgr.Instance.GetDiscipleMax())
                            {
                                Wnd_Message.Show(string.Format(TFMgr.Get("内门弟子数量达到上限:{0}。\n内门弟子数量受门派规模影响。\n你可以扩大门派规模或者将其他弟子踢出门派。"),SchoolMgr.Instance.GetDiscipleMax()), 1, null, false);
                                return;
                            }

                            if(cmds == null || cmds.Count == 0)
                            {
                                Wnd_SelectNpc.Instance.Select((ids)=>{
                                    if(ids != null && ids.Count > 0)
                                    {
                                        Npc n = ThingMgr.Instance.FindThingByID(ids[0]) as Npc;
                                        if(n != null)
                                        {
                                            // The command is added only once a persuader is
                                            // chosen, and the persuader's ID is stored in BindNpc.
                                            CommandWalkerHelp cmd = t.AddCommand(CommandName) as CommandWalkerHelp;
                                            cmd.BindNpc = n.ID;
                                        }
                                    }
                                }, g_emNpcRank.Normal,1,1, null,(n)=>{
                                    // Candidates are limited to Normal-rank NPCs that can act.
                                    return n.CanDoAction;
                                }, TFMgr.Get("指定一个角色进行劝说"),(ttnpc)=>{

                                    // Success shown per candidate is SocialContactBaseSuccess
                                    // times the target's real mood, divided by 25 times LogicStage
                                    // squared; a zero divisor becomes 1. Example: stage 2 gives
                                    // 100, and base 0.5 with mood 80 gives 0.4.
                                    float maxmoodV =  tnpc.PropertyMgr.Practice.LogicStage * tnpc.PropertyMgr.Practice.LogicStage * 25;
                                    if(maxmoodV==0)
                                    {
                                        maxmoodV = 1;
                                    }
                                    float rate = ttnpc.GetProperty("SocialContactBaseSuccess")  * tnpc.PropertyMgr.MoodData.RealMoodValue / maxmoodV;

                                    return string.Format(TFMgr.Get("成功率:{0}\n"),GameUlt.GetRateString(rate));
                                });
                            }
                        }
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        // The marker is the bound persuader's view position; a missing command or
                        // a BindNpc of 0 gives null.
                        CommandWalkerHelp walker = t.CheckCommandSingle("WalkerPersuade") as CommandWalkerHelp;
                        if(walker == null || walker.BindNpc == 0){
                            return null;
                        }
                        return new List<Vector3>{ThingMgr.Instance.FindThingByID( walker.BindNpc).ViewPos};
                    }
                },
                new ThingUICommandDefine.ThingUIActionBntCMD("WalkerExpel",true)
                {
                    Name = TFMgr.Get("驱逐"),
                    Desc = TFMgr.Get("我们什么都不会答应你，你走吧"),
                    Icon = "res/Sprs/ui/icon_quzhu01",
                    IsVaild = (t,a) => {
                        // Expel toggle through DoAct.
                        Npc npc = t as Npc;
                        // Valid for Joiners with any HelperType flag, or for visitors who are not
                        // Disciple rank, when the NPC can also act and carries WaitHelping.
                        return (npc.Rank == g_emNpcRank.Joiner && npc.HasSpecialFlag(g_emNpcSpecailFlag.HelperType) || (npc.IsVistor && npc.Rank != g_emNpcRank.Disciple) )&& npc.CanDoAction  && npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                    },
                },
                new ThingUIActionBntBase()
                {
                            Name = TFMgr.Get("历练"),
                            Desc = TFMgr.Get("前往其他地方进行历练"),
                            Icon = "res/Sprs/ui/icon_lilian01",
                            IsVaild = (t,a) => {
                                // Cancel-only entry. It is valid only while a GoMapExplore command
                                // exists, IsActed always reports true, and Act removes the
                                // command.
                                Npc npc = t as Npc;
                                return npc.CheckCommandSingle("GoMapExplore", false) != null;
                            },
                            Act = (t,a) => {
                                Npc npc = t as Npc;
                                npc.RemoveCommand("GoMapExplore", false);
                            },
                            IsActed = (t,a) => {return true;}
                },
                //Npc互动
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("拜师"),
                    Desc = TFMgr.Get("选择一个金丹期或以上境界的内门弟子拜师。"),
                    Icon = "res/Sprs/ui/icon_baishi01",
                    IsVaild = (t,a) => {
                        // Valid for player NPCs that can act and are not visitor, puppet or
                        // zombie.
                        Npc npc = t as Npc;

                        if(!npc.CanDoAction || npc.IsVistor  || !npc.IsPlayerThing || npc.IsPuppet || npc.IsZombie)
                        {
                            return false;
                        }
                        // The NPC must either be waiting to be received, or be a disciple with no
                        // master and no apprentices.
                        return npc.PropertyMgr.Practice.IsWaitReceive() || (npc.Rank == g_emNpcRank.Disciple && npc.PropertyMgr.Practice.MasterID == 0 && (npc.PropertyMgr.Practice.ApprenticeList == null || npc.PropertyMgr.Practice.ApprenticeList.Count == 0));
                    },
                    Act = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // A waiting NPC cancels the request; otherwise a master is picked.
                        if(npc.PropertyMgr.Practice.IsWaitReceive())
                        {
                            npc.PropertyMgr.Practice.CancelApprentice();
                        }else
                        {
                            Wnd_SelectNpc.Instance.Select((ids) =>{
                                if(ids != null && ids.Count > 0){
                                    // The first chosen ID becomes the prospective master, passed
                                    // as the second argument with null first.
                                    npc.PropertyMgr.Practice.PreApprentice(null, ThingMgr.Instance.FindThingByID( ids[0]) as Npc);
                                }
                            },
                            g_emNpcRank.Disciple,1,1, null,(onpc)=>{
                                // The candidate filter rejects the NPC itself.
                                if(onpc == t)
                                {
                                    return false;
                                }
                                // A candidate must not be a god and must have GongStateLevel of at
                                // least 3. It must not have this NPC as its master, and it must
                                // have fewer than 8 apprentices.
                                return !onpc.IsGod && (int)onpc.PropertyMgr.Practice.GongStateLevel >= 3 && onpc.PropertyMgr.Practice.MasterID != npc.ID && (onpc.PropertyMgr.Practice.ApprenticeList == null || onpc.PropertyMgr.Practice.ApprenticeList.Count < 8);
                                    

                            }, TFMgr.Get("请选择合适的内门弟子"));
                        }
                    },
                    IsActed = (t,a) => {
                        Npc npc = t as Npc;
                        // Acted while the NPC is waiting to be received.
                        return npc.PropertyMgr.Practice.IsWaitReceive();
                    },
                    GetTargetPos = (t,a) => {
                        Npc n = t as Npc;
                        // The marker is the current master's position, or null when MasterID
                        // resolves to nothing.
                        Thing target = ThingMgr.Instance.FindThingByID( n.PropertyMgr.Practice.MasterID);
                        if(target != null)
                        {
                            return new List<Vector3>(){target.ViewPos};
                        }
                        return null;
                    },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("画符"),
                    Desc = TFMgr.Get("绘制一张灵符。"),
                    Icon = "res/Sprs/ui/icon_huafu01",
                    IsVaild = (t,a) => {
                        Npc npc = t as Npc;

                        // Rejects non-player NPCs, those that cannot do magic, visitors, and NPCs
                        // whose LostHand flag is at or above the Work limb value.
                        if(!npc.IsPlayerThing || !npc.CanDoMagic() || npc.IsVistor || npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= (int)g_emNpcLimb.Work)
                        {
                            return false;
                        }
                        // Only Disciple-rank NPCs pass.
                        return npc.IsPlayerThing && npc.Rank == g_emNpcRank.Disciple;
                    },
                    Act = (t,a) => {
                        Npc npc = t as Npc;
                        // Toggle on PaintCharm: enter the pick mode when absent, remove when
                        // present.
                        if(npc.CheckCommandSingle("PaintCharm") == null)
                        {
                            UIMainMenuListDef_Data uiMainMenuListDef_Data = new UIMainMenuListDef_Data(){Icon = "res/Sprs/ui/icon_huafu01"};
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uiMainMenuListDef_Data, false , t ,g_emIndividualCommandType.PaintCharm);
                        }else{
                            npc.RemoveCommand("PaintCharm", false);
                        }
                    },
                    IsActed = (t,a) => {
                        Npc npc = t as Npc;
                        return npc.CheckCommandSingle("PaintCharm") != null;
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Marker from the pending PaintCharm command's position.
                        CommandPaintCharm cmd = npc.CheckCommandSingle("PaintCharm") as CommandPaintCharm;
                        if(cmd == null)
                        {
                            return null;
                        }
                        return new List<Vector3>{cmd.Pos};
                    }
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("炼宝"),
                    Desc = TFMgr.Get("将一个普通物品炼制成战斗法宝,需要[color=#FF0000]炼宝台[/color]。"),
                    Icon = "res/Sprs/ui/icon_lianbao01",
                    IsVaild = (t,a) => {
                        Npc npc = t as Npc;

                        // Requires magic ability and a non-visitor, and Handwork must not be
                        // banned for this NPC.
                        if(!npc.CanDoMagic() || npc.IsVistor)
                        {
                            return false;
                        }
                        if(npc.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Handwork))
                        {
                            return false;
                        }
                        return npc.IsPlayerThing && npc.Rank == g_emNpcRank.Disciple;
                    },
                    IsEnable = (t,a) => {
                        // Enabled only when at least one building tagged Refining exists.
                        return World.Instance.Warehouse.GetBuildingCountByTag("Refining") > 0;
                    },
                    Act = (t,a) => {
                        Npc npc = t as Npc;
                        // Toggle on RefiningFabao; the mode is entered with an extra 0 argument.
                        if(npc.CheckCommandSingle("RefiningFabao") == null)
                        {
                            UIMainMenuListDef_Data uiMainMenuListDef_Data = new UIMainMenuListDef_Data(){Icon = "res/Sprs/ui/icon_lianbao01"};
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uiMainMenuListDef_Data, false ,t,g_emIndividualCommandType.RefiningFabao,0);
                        }else{
                            npc.RemoveCommand("RefiningFabao", false);
                        }
                    },
                    IsActed = (t,a) => {
                        Npc npc = t as Npc;
                        return npc.CheckCommandSingle("RefiningFabao") != null;
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Marker from the pending RefiningFabao command's position.
                        CommandRefiningFabao cmd = npc.CheckCommandSingle("RefiningFabao") as CommandRefiningFabao;
                        if(cmd == null)
                        {
                            return null;
                        }
                        return new List<Vector3>{cmd.Pos};
                    }
                },
                new ThingUIActionBntBase()
                {
                            Name = TFMgr.Get("炼丹"),
                            Desc = TFMgr.Get("炼制一炉丹药,需要[color=#FF0000]炼丹炉[/color]。"),
                            Icon = "res/Sprs/ui/icon_liandan01",
                            IsVaild = (t,a) => {
                                Npc npc = t as Npc;

                                // Requires magic ability and a non-visitor, and Treat work must
                                // not be banned.
                                if(!npc.CanDoMagic() || npc.IsVistor)
                                {
                                    return false;
                                }
                                if(npc.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Treat))
                                {
                                    return false;
                                }

                                return npc.IsPlayerThing  && npc.Rank == g_emNpcRank.Disciple;
                            },
                            IsEnable = (t,a) => {
                                // Enabled only when a RefiningDan-tagged building exists.
                                return World.Instance.Warehouse.GetBuildingCountByTag("RefiningDan") > 0;
                            },
                            Act = (t,a) => {
                                Npc npc = t as Npc;

                                // Five lists are filled in step, one row per offered formula:
                                // display name, tip, enable flag, formula key and element kind.
                                // Row i in each list describes the same formula.
                                List<string> dannames = new List<string>() ;
                                List<string> tips = new List<string>();
                                List<bool> actenable = new List<bool>();
                                List<string> defnames = new List<string>();
                                List<int> elements = new List<int>();
                                int djlevel = npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Medicine);

                                foreach(var kv in PracticeMgr.Instance.DanFormulaDefs)
                                {
                                    // A formula is offered when it is Normal or the NPC has
                                    // learned it.
                                    if( kv.Value.Normal >0 || npc.PropertyMgr.Practice.DanFormulas.Contains(kv.Key) )
                                    {
                                        ThingDef def = ThingMgr.Instance.GetDef( g_emThingType.Item, kv.Value.ItemName);
                                        dannames.Add(def.ThingName);
                                        elements.Add((int)def.ElementKind);
                                        // Required LingV grows with item rate as 200 times the
                                        // cube of max(1, Rate minus 5). Rates of 6 and below need
                                        // 200; Rate 7 needs 1600; Rate 8 needs 5400.
                                        float v = 200f * Mathf.Pow( Mathf.Max( 1, def.Rate - 5),3f);
                                        // A row can be picked only when the medicine skill reaches
                                        // the formula level and the NPC's LingV covers the
                                        // requirement.
                                        actenable.Add(djlevel>=kv.Value.Level && npc.LingV >=v);
                                        string str = def.Desc;
                                        // Each unmet requirement is appended to the tip in red.
                                        if (djlevel < kv.Value.Level)
                                        {
                                            str += GameDefine.BindUBBColor(Color.red, TFMgr.Get("\n需要炼丹等级:") + kv.Value.Level);
                                        }
                                        if(npc.LingV < v)
                                        {
                                            str += GameDefine.BindUBBColor(Color.red, TFMgr.Get("\n需要灵气:") +  v);
                                        }

                                        str += "\n\n"+GameDefine.GetBeMadeTip(def.Item.BeMade);

                                        tips.Add( str);
                                        defnames.Add(kv.Key);
                                    }
                                }

                                Wnd_SelectCommon.Instance.Select(dannames, rs =>{
                                    // A null reply does nothing; otherwise the first selected
                                    // index maps back to the formula key through defnames.
                                    if(rs == null)
                                    {
                                        return ;
                                    }
                                    UIMainMenuListDef_Data uiMainMenuListDef_Data = new UIMainMenuListDef_Data(){Icon = "res/Sprs/ui/icon_liandan01"};
                                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uiMainMenuListDef_Data, false ,t ,g_emIndividualCommandType.RefiningDan,defnames[rs[0]]);
                                }, 1,1,null,null,tips,actenable, TFMgr.Get("选择要炼制的丹药"), (item,index)=>{
                                    // The row renderer uses the same index to fetch the formula,
                                    // the item icon, the colour and the element.
                                    DanFormulaDef def = PracticeMgr.Instance.GetDanFormulaDef( defnames[index]);
                                    ThingDef itemdef = ThingMgr.Instance.GetDef(g_emThingType.Item, def.ItemName);
                                    item.icon = itemdef.GetTexPath(0);
                                    item.m_icon.color = itemdef.Color;
                                    item.m_element.m_Fouls.selectedIndex = elements[index];
                                });
                            },
                            IsActed = (t,a) => {
                                // IsActed always reports false for this entry.
                                return false;
                            },
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("传授"),
                    Desc = TFMgr.Get("传授给徒弟符合其境界的秘籍，弟子的参悟经验消耗减半。\n当选择了传授多个秘籍后，师父会逐个等待徒弟参悟值足够时再进行传授。"),
                    Icon = "res/Sprs/ui/icon_chuanshou01",
                    IsVaild = (t,a) => {
                        Npc npc = t as Npc;

                        // Requires magic ability, a non-visitor, and at least one apprentice.
                        if(!npc.CanDoMagic()|| npc.IsVistor || npc.PropertyMgr.Practice.ApprenticeList == null || npc.PropertyMgr.Practice.ApprenticeList.Count == 0)
                        {
                            return false;
                        }

                        // Only a living, valid, player-owned Disciple qualifies.
                        return npc.IsPlayerThing && !npc.IsDeath && npc.IsValid && npc.Rank == g_emNpcRank.Disciple;
                    },
                    Act = (t,a) => {
                        Npc npc = t as Npc;
                        // Toggle on TeachHim: enter Teach mode when absent, remove when present.
                        Command cmd = npc.CheckCommandSingle("TeachHim");
                        if(cmd == null)
                        {
                            UIMainMenuListDef_Data uiMainMenuListDef_Data = new UIMainMenuListDef_Data(){Icon = "res/Sprs/ui/icon_chuanshou01"};
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uiMainMenuListDef_Data, false , npc ,g_emIndividualCommandType.Teach);
                        }else{
                            npc.RemoveCommand("TeachHim", false);
                        }
                    },
                    IsEnable = (t,a) => {return true;},
                    IsActed = (t,a) => {
                        Npc npc = t as Npc;
                        // Acted while a TeachHim command exists.
                        return npc.CheckCommandSingle("TeachHim") != null;
                    },
                    GetTargetPos = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Marker from the pending TeachHim command's position.
                        CommandTeachHim cmd = npc.CheckCommandSingle("TeachHim") as CommandTeachHim;
                        if(cmd == null)
                        {
                            return null;
                        }
                        return new List<Vector3>{cmd.Pos};
                    }
                },
                //狩猎
                new ThingUICommandDefine.ThingUIActionBntCMD("Hunting",true,new List<string>())
                {
                    Name = TFMgr.Get("狩猎"),
                    Desc = TFMgr.Get("狩猎这个动物并进行屠宰"),
                    Icon = "res/Sprs/ui/icon_hunt",
                    WorkKind = g_emBehaviourWorkKind.Hunting,
                    IsVaild= (t,a) => {
                        // Hunting applies to living animals that are not player-owned.
                        Npc npc = t as Npc;
                        if(npc.IsPlayerThing || npc.Race.RaceType != g_emNpcRaceType.Animal || npc.IsDeath )
                        {
                            return false;
                        }
                        return true;
                    },
                },
                //屠宰
                new ThingUICommandDefine.ThingUIActionBntCMD("Slaughter",true,new List<string>())
                {
                    Name = TFMgr.Get("屠宰"),
                    Desc = TFMgr.Get("屠宰这个动物获得产物。"),
                    Icon = "res/Sprs/ui/icon_tuzai01",
                    WorkKind = g_emBehaviourWorkKind.Hunting,
                    IsVaild= (t,a) => {
                        // Slaughter applies to dead, non-player NPCs of any race except Wisdom.
                        Npc npc = t as Npc;
                        if(npc.IsPlayerThing || npc.Race.RaceType == g_emNpcRaceType.Wisdom || !npc.IsDeath )
                        {
                            return false;
                        }
                        return true;
                    },
                },
                //搜索尸体指令
                new ThingUICommandDefine.ThingUIActionBntCMD("Seach",true,new List<string>())
                {
                    Name = TFMgr.Get("搜索"),
                    Desc = TFMgr.Get("搜索这个角色，获得他身上的道具。"),
                    Icon = "res/Sprs/ui/icon_hand",
                    IsVaild = (t,a) => {
                        Npc npc = t as Npc;
                        // Search applies to Wisdom-race NPCs that cannot act and are either not
                        // player-owned or visitors.
                        if( (npc.IsPlayerThing && !npc.IsVistor) || npc.CanDoAction || npc.Race.RaceType != g_emNpcRaceType.Wisdom)
                        {
                            return false;
                        }
                        return true;
                    },
                },
                //移动尸体
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("移动"),
                    Desc = TFMgr.Get("搬运并移动这个角色到指定地点。"),
                    Icon = "res/Sprs/ui/icon_yidong01",
                    WorkKind = g_emBehaviourWorkKind.Carry,
                    IsVaild = (t,a) => {
                        Npc npc = t as Npc;
                        // Moving applies to NPCs that cannot act, unless they are player-owned and
                        // not a corpse; player corpses still qualify.
                        if((npc.IsPlayerThing && !npc.IsCorpse) || npc.CanDoAction)
                        {
                            return false;
                        }
                        return true;
                    },
                    Act = (Thing t,AreaBase a) => {
                        Npc npc = t as Npc;
                        // Toggle on MoveNpc: enter MoveNpc mode when absent, remove when present.
                        Command cmd = npc.CheckCommandSingle("MoveNpc", false);
                        if(cmd == null)
                        {
                            UIMainMenuListDef_Data uiMainMenuListDef_Data = new UIMainMenuListDef_Data(){Icon = "res/Sprs/ui/icon_yidong01"};
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uiMainMenuListDef_Data, false , t ,g_emIndividualCommandType.MoveNpc);
                        }else{
                            npc.RemoveCommand("MoveNpc", false);
                        }
                    },
                    IsActed =(t,a) => {
                        Npc npc = t as Npc;
                        return npc.CheckCommandSingle("MoveNpc", false) != null;
                    },
                    GetTargetPos = (t,a) => {Npc npc = t as Npc;
                                // Marker from the pending MoveNpc command's position.
                                CommandMoveNpc cmd = npc.CheckCommandSingle("MoveNpc", false) as CommandMoveNpc;
                    if(cmd == null)
                    {
                        return null;
                    }return new List<Vector3>{cmd.Pos};
                    }
                },
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("埋葬"),
                    Icon = "res/Sprs/ui/icon_maizang01",
                    Desc = TFMgr.Get("埋葬这个尸体，需要选择一个空闲的墓地。"),
                    WorkKind = g_emBehaviourWorkKind.Carry,
                    IsVaild = (t,a) => {
                        Npc npc = t as Npc;
                        // Burial applies to corpses only; IsEnable always passes.
                        return npc.IsCorpse;
                                },
                    Act = (Thing t,AreaBase a) => {
                                Npc npc = t as Npc;
                                // Toggle on BuryMe: enter Bury mode when absent, remove when
                                // present.
                                Command cmd = npc.CheckCommandSingle("BuryMe", false);
                                if(cmd == null)
                                {
                                    UIMainMenuListDef_Data uiMainMenuListDef_Data = new UIMainMenuListDef_Data(){Icon = "res/Sprs/ui/icon_maizang01"};
                                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uiMainMenuListDef_Data, false , t ,g_emIndividualCommandType.Bury);
                                }else{
                                    npc.RemoveCommand("BuryMe", false);
                                }
                    },
                    IsEnable = (t,a) => {
                        return true;
                    },
                    IsActed = (t,a) => {
                        Npc npc = t as Npc;
                        return npc.CheckCommandSingle("BuryMe") != null;
                    },
                    GetTargetPos = (t,a) => {
                        Npc npc = t as Npc;
                        // The marker is the view position of the building held by the BuryMe
                        // command.
                        CommandBuryMe cmd = npc.CheckCommandSingle("BuryMe") as CommandBuryMe;
                        if(cmd == null)
                        {
                            return null;
                        }return new List<Vector3>{cmd.Building.ViewPos};
                    }
                },
                //夺舍
                new ThingUIActionBntBase()
                {
                    Name = TFMgr.Get("阴神夺舍"),
                    Icon = "res/Sprs/ui/icon_yinshen01",
                    Desc = TFMgr.Get("低端夺舍方式，夺取一个无修为活物的身体。永久降低全部属性。"),
                    WorkKind = g_emBehaviourWorkKind.Carry,
                    IsVaild = (t,a) => {
                        // Needs a player non-visitor that is not puppet or zombie, with IsDeath
                        // set but not yet a corpse, and the RobBodyLow magic known.
                        Npc npc = t as Npc;
                        return npc.IsPlayerThing && !npc.IsVistor && !npc.IsPuppet && !npc.IsZombie && npc.IsDeath && !npc.IsCorpse && npc.PropertyMgr.Practice.CheckMagic("RobBodyLow");
                    },
                    Act = (t,a) => {
                        Npc npc = t as Npc;
                        var uimenuDef = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_yinshen01"};
                        // The mode receives the RobBodyLow command type plus the magic name as a
                        // string.
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uimenuDef , false ,t,g_emIndividualCommandType.RobBodyLow,"RobBodyLow");
                    },
                    IsEnable = (t,a) => {
                        return true;
                    }
                },
                new ThingUIActionBntBase()
                    {
                        Name = TFMgr.Get("阳神夺舍"),
                        Icon = "res/Sprs/ui/icon_yangshen01",
                        Desc = TFMgr.Get("高级夺舍方式，完全夺取一个无修为活物的身体，无负面作用。"),
                        WorkKind = g_emBehaviourWorkKind.Carry,
                        IsVaild = (t,a) => {
                            Npc npc = t as Npc;
                            // Same rule as the previous entry, checking the RobBodyHigh magic
                            // instead.
                            return npc.IsPlayerThing && !npc.IsVistor && !npc.IsPuppet && !npc.IsZombie && npc.IsDeath && !npc.IsCorpse && npc.PropertyMgr.Practice.CheckMagic("RobBodyHigh");
                        },
                        Act = (t,a) => {
                            Npc npc = t as Npc;
                            var uimenuDef = new UIMainMenuListDef_Data() {Icon = "res/Sprs/ui/icon_yangshen01"};
                            // The mode receives the RobBodyHigh type and the matching magic name.
                            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, uimenuDef , false ,t,g_emIndividualCommandType.RobBodyHigh,"RobBodyHigh");

                        },
                        IsEnable = (t,a) => {
                            return true;
                        }
                }
            }
        },
    };
}
