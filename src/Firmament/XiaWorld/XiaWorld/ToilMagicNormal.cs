/*
 * Casts one magic for an NPC, with the magic named by the command's WorkParam3. On entry it checks
 * the ling, remaining lifespan, stage and warehouse item costs, pays them, turns the NPC toward
 * the target and marks any target NPCs. It then hands control to a MagicBase instance created for
 * that magic. Each step delegates to MagicStep, and leaving lets the magic close, removes the
 * flags, adds moods on success and updates school stats. The instance's own state is saved into
 * sP1 and rebuilt from it in OnAfterLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using KTool;
using Newtonsoft.Json;
using System;
using XiaWorld.Magic;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
[JsonObject(MemberSerialization.OptIn)]
    public class ToilMagicNormal : ToilBase
    {
        /// <summary>
        /// Neither field is serialized. Both are rebuilt from the command in OnEnterToil or
        /// OnAfterLoad.
        /// </summary>
        MagicDef magic;

        XiaWorld.Magic.MagicBase MagicBase;

        public ToilMagicNormal()
        {

        }

    /// <summary>
    /// Rebuilds the definition and the MagicBase instance after a load, feeds the saved sP1 back
    /// into LoadData, and points each target NPC's WantSee back at this command and caster.
    /// </summary>
    protected override void OnAfterLoad(SL_Toil data)
    {
        CommandMagicNormal cmd = Job.CMD as CommandMagicNormal;
        magic = PracticeMgr.Instance.GetMagicDef(cmd.WorkParam3 as string);
        MagicBase = PracticeMgr.Instance.NewMagicClass(magic.Name);
        MagicBase.LoadData(data.sP1, cmd.keys, cmd.isthing);

        MagicBase.Set("bind", npc);
        MagicBase.Set("magic", magic);

        if (magic.CheckTarget(g_emMagicTarget.Npc))
        {
            foreach (var api in cmd.keys)
            {
                Npc p = ThingMgr.Instance.FindThingByID(api) as Npc;
                if (p != null)
                {
                    p.WantSee = Job.CMD as CommandCanSeeBase;
                    p.WantSee.Caster = npc;
                }
            }
        }
    }

    /// <summary>
    /// Uses the magic's own animation when it has one, and falls back to the sitting pose
    /// otherwise.
    /// </summary>
    public override string ToilAnimation
    {
        get
        {
            if (magic != null && !string.IsNullOrEmpty(magic.Ani))
            {
                return magic.Ani;
            }
            return "dazuo";
        }
    }

    protected override void OnEnterToil(KStateQUnit unit)
    {
        CommandMagicNormal cmd = Job.CMD as CommandMagicNormal;
        GException.G_Assert(Job.CMD.WorkParam3 != null);
        magic = PracticeMgr.Instance.GetMagicDef(Job.CMD.WorkParam3 as string);
        GException.G_Assert(magic != null);
        // MagicBase and the two flags are set up before the cost checks, so they already exist for
        // OnLeaveToil even if entry exits early.
        MagicBase = PracticeMgr.Instance.NewMagicClass(magic.Name);
        MagicBase.Set("bind", npc);
        MagicBase.Set("magic", magic);

        npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
        npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
        // If ling, remaining lifespan (MaxAge minus Age) or StageValue is too low, the toil fails
        // before anything is paid.
        if (npc.LingV < magic.CostLing ||
            npc.MaxAge - npc.Age < magic.CostAge ||
            npc.PropertyMgr.Practice.StageValue < magic.CostGong)
        {
            m_bDid = false;
            unit.IsFinished = true;
            return;
        }

        // The first pass only checks warehouse counts, so nothing is used up unless every item
        // type is available in full.
        if (magic.ItemCost != null && magic.ItemCost.Count > 0)
        {
            foreach (var api in magic.ItemCost)
            {
                if (World.Instance.Warehouse.GetItemCount(api.name) < api.count)
                {
                    m_bDid = false;
                    unit.IsFinished = true;
                    return;
                }

            }
        }

        if (magic.ItemCost != null && magic.ItemCost.Count > 0)
        {
            foreach (var api in magic.ItemCost)
            {
                // The second pass takes items from the stacks that were found, up to each stack's
                // FreeCount, and draws a fly-line from each stack it visits. For example, needing
                // 5 from stacks with 3 and 4 free takes 3, then 2.
                List<ItemThing> th = npc.map.Things.FindItems(null, 9999, api.count, api.name, 0, null, 0,
                    9999,null, true, true);

                if (th != null)
                {
                    int needcount = api.count;
                    foreach (var itm in th)
                    {
                        if (needcount <= 0)
                        {
                            break;
                        }
                        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject;
                        FlyLineRender flyline = obj.GetComponent<FlyLineRender>();
                        flyline.Begin(itm.ViewPos, npc.ViewPos, 0.5f);
                        int cost = Mathf.Min(needcount, itm.FreeCount);
                        itm.SubCount(cost);
                        needcount -= cost;
                    }

                }
            }
        }

        // The costs are paid only after every check has passed, and the magic's scores are added
        // to the school.
        npc.AddLing(-magic.CostLing);
        npc.PropertyMgr.AddMaxAge(-magic.CostAge);
        npc.PropertyMgr.Practice.AddPractice(-magic.CostGong);
        npc.PropertyMgr.Practice.AddPenalty(magic.Penalty);
        SchoolMgr.Instance.BaseScore += magic.ScoreBase;
        SchoolMgr.Instance.BadScore += magic.ScoreBad;
        SchoolMgr.Instance.GoodScore += magic.ScoreGood;

        // For a thing target the NPC faces that thing, and otherwise it faces the grid position of
        // the first key.
        if (cmd.isthing)
        {
            Thing th = ThingMgr.Instance.FindThingByID(cmd.keys[0]);
            if (th != null)
            {
                npc.view.Face2Pos(th.ViewPos);
            }
        } else
        {
            if (cmd.keys != null && cmd.keys.Count > 0)
            {
                npc.view.Face2Pos(GridMgr.Inst.Grid2Postion(cmd.keys[0]));
            }
        }

        // Target NPCs get WantSee set, and all except the caster are marked FLAG_MAGICING, which
        // OnLeaveToil removes again with the same caster exclusion.
        if (magic.CheckTarget(g_emMagicTarget.Npc))
        {
            foreach (var api in cmd.keys)
            {
                Npc p = ThingMgr.Instance.FindThingByID(api) as Npc;
                if (p != null)
                {
                    p.WantSee = Job.CMD as CommandCanSeeBase;
                    p.WantSee.Caster = npc;
                    if (p != npc)
                    {
                        p.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING);
                    }
                    
                }
            }
        }

        if (magic != null && !string.IsNullOrEmpty(magic.Ani))
        {
            npc.PlayAnimation(magic.Ani);
        }

        // The magic starts only after costs, facing and target marks are in place.
        MagicBase.MagicEnter(cmd.keys, cmd.isthing);


    }

    protected override void OnStepToil(float dt, KStateQUnit unit)
    {
        // MagicStep returns 0 while running, -1 on failure and any other value on success.
        int res = MagicBase.MagicStep(dt, unit.keeptime);

        if (res == 0)
        {
            SetProgress(MagicBase.GetProgress());

        }
        else
        {
            if (res == -1)
            {
                m_bDid = false;
                unit.IsFinished = true;
            } else
            {
                m_bDid = true;
                unit.IsFinished = true;
            }
        }
    }


    protected override void OnGetSaveData(SL_Toil data)
    {
        // The magic instance's own state is written to sP1 and read back in OnAfterLoad.
        data.sP1 = MagicBase.GetSaveData();
        base.OnGetSaveData(data);
    }

    protected override void OnLoadSaveData(SL_Toil data)
    {
        base.OnLoadSaveData(data);

    }

    protected override void OnLeaveToil(KStateQUnit unit)
    {
        // MagicLeave gets the real result before the instance is destroyed and dropped.
        MagicBase.MagicLeave(m_bDid);
        MagicBase.Destory();
        MagicBase = null;



        npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
        npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
        CommandMagicNormal cmd = Job.CMD as CommandMagicNormal;
        // On success, each target NPC that can still act gets the magic's mood, with this NPC as
        // the source.
        if (m_bDid && magic.CheckTarget(g_emMagicTarget.Npc))
        {
            foreach (var api in cmd.keys)
            {
                Npc p = ThingMgr.Instance.FindThingByID(api) as Npc;
                if (p != null && p.CanDoAction)
                {
                    PracticeMgr.Instance.AddMagicMood(magic, p, npc);
                }
            }
        }
        if (magic.CheckTarget(g_emMagicTarget.Npc))
        {
            foreach (var api in cmd.keys)
            {
                Npc c = ThingMgr.Instance.FindThingByID(api) as Npc;
                if (c != null && c != npc)
                {
                    c.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING);
                }
            }
        }

        

        SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Magic, 1);
        // m_bDid is set to true only after the real result has been passed to MagicLeave and used
        // for moods.
        m_bDid = true;

        if (magic != null && npc.IsPlayerThing && !npc.IsVistor)
        {
            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.UseMagic, 0f, magic.Name, false);
            GameWatch.Instance.BuryingPoint(BuryingPointType.Magic, magic.Name);
        }
    }

    protected override void OnNpcStoryTrigger()
    {
        // Passes the magic's display name to the CastMagic story.
        NpcMgr.Instance.TriggerNpcStory("CastMagic", npc, null, magic.DisplayName);
    }

    public override string GetToilKey()
    {
        return "absorbgong";
    }
    /// <summary>
    /// Returns the magic's description, or a generic label before a magic is loaded.
    /// </summary>
    public override string GetDesc()
    {
        if (magic != null)
        {
            return magic.Desc;
        }
        return TFMgr.Get("施法");
    }
}
}
