/*
 * Runs a cultivator's bottleneck breakthrough from start to finish, with a different path for each
 * neck kind. On entry it sets up the NPC, and for Thunder and God necks it also charges the bound
 * tribulation cloud with a computed damage and starts a countdown. Each step then moves the
 * breakthrough forward for its kind. Chance necks run on a timer, Gold necks drain ling while
 * building up gold, and Thunder and God necks count down, fire the cloud, then wait for its ling
 * to run out while NeckSkill handles any queued skills. The saved fields carry this state across a
 * save, and on leave the result is applied as MakeGold, TryBrokenNeck or BrokenNeckFailed.
 */
using System.Collections.Generic;
using UnityEngine;
using KTool;
using Newtonsoft.Json;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;
using XiaWorld.Magic;

namespace XiaWorld
{
/// <summary>
/// With OptIn serialization only the JsonProperty fields below are saved, so effectobj is rebuilt
/// in OnAfterLoad instead of being restored.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ToilBrokenNeck : ToilBase
{
    // 保存
    [JsonProperty]
    public float gold;
    [JsonProperty]
    public float waitcloud;
    [JsonProperty]
    public float waitcloudMax;
    [JsonProperty]
    public float castting;
    public ToilBrokenNeck()
    {
    }
    public override string ToilAnimation { get { return "dazuo"; } }
    /// <summary>
    /// Not serialized; it is bound on enter or after load and handed back to ResourceLoader on
    /// leave.
    /// </summary>
    GameObject effectobj;
    protected override void OnEnterToil(KStateQUnit unit)
    {
        
        npc.PropertyMgr.ClearFightModifier();
        // Thunder and God necks delay BeginBroken until their cloud countdown ends in OnStepToil,
        // and every other kind begins right away.
        npc.PropertyMgr.Practice.BrokenNeckCost();
        GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
        if (neck.Kind != g_emGongBottleNeckType.Thunder &&
            neck.Kind != g_emGongBottleNeckType.God)
        {
            npc.PropertyMgr.Practice.BeginBroken();
        }

        if (World.Instance.GameMode == g_emGameMode.HardCore)
        {
            if (neck.Kind == g_emGongBottleNeckType.Thunder ||
                neck.Kind == g_emGongBottleNeckType.God ||
                neck.Kind == g_emGongBottleNeckType.Gold)
            {
                MainManager.Instance.NeedSave();
            }
        }
        // Thunder damage is the neck's ThunderValue, scaled by luck, by element resonance near the
        // NPC and by a penalty factor, then by the event driver and, for God necks, by GodCount.
        if (npc.PropertyMgr.Practice.CurNeck.Kind == g_emGongBottleNeckType.Thunder ||
            neck.Kind == g_emGongBottleNeckType.God)
        {
            FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(npc.PropertyMgr.Practice.JieCloudID);
            // 技能共鸣计算
            float sum = 1f;
            g_emElementKind elekind = fabao.FromItem.ElementKind;
            if (elekind != g_emElementKind.Null)
            {
                int cc = 0;
                // sum starts at 1, adds the element power of each cell the radius-5 walk visits,
                // and is then divided by the cell count. For example, 10 cells at 0.5 each give
                // (1+5)/10 = 0.6.
                GridMgr.Inst.DoAroundKey(npc.Key, 5, (i, len) =>
                {
                    cc++;
                    sum += npc.map.GetElementPower(len, elekind);
                    return true;
                });
                sum /= cc;
            }


            float fpen = 0;
            float penalty = npc.PropertyMgr.Practice.GetPenalty();
            // The penalty is floored at -30 and turned into a piecewise rate: 0.01 per point up to
            // 10, 0.03 per point from 10 to 50, 0.003 from 50 to 500 and 0.0003 beyond that. A
            // penalty of 60 gives 0.1+1.2+0.03 = 1.33, so the factor is 2.33, and -30 gives a
            // factor of 0.7.
            penalty = Mathf.Max(-30, penalty);
            fpen = 0.01f * Mathf.Min(10, penalty);
            if (penalty > 10)
            {
                fpen += 0.03f * Mathf.Min(40, penalty - 10);
            }

            if (penalty > 50)
            {
                fpen += 0.003f * Mathf.Min(450, penalty - 50);
            }

            if (penalty > 500)
            {
                fpen += 0.0003f * (penalty - 500);
            }
            // With luck 5 the luck term is 1.2-0.2 = 1.0, and with sum 0.6 the resonance term is
            // 1.075.
            float d = npc.PropertyMgr.Practice.CurNeck.ThunderValue * 
                        (1.2f - npc.PropertyMgr.Luck * 0.04f) * 
                        (1 + 0.125f * sum)*(1+fpen);

            d *= 1 + GameEventMgr.Instance.GetCurDriver().ThunderAddion;

            if (neck.Kind == g_emGongBottleNeckType.God)
            {
                // God necks grow by 1.3 for each GodCount, so a GodCount of 2 multiplies the
                // damage by 1.69.
                d *= Mathf.Pow(1.3f, npc.PropertyMgr.Practice.GodCount);
            }
            fabao.AddLing(d);

            // Kept so that OnStepToil can show progress as 1 - Ling/CloudDamage while the cloud's
            // ling is used up.
            fabao.CloudDamage = d;

            // The wait is 50 seconds scaled by how far the cloud still has to go, with a floor of
            // 1 second. For example, a CloudP of 0.4 gives 30 seconds, and OnStepToil's
            // 1-waitcloud/50 then starts at 0.4.
            waitcloud = Mathf.Max(1, 50f * (1 - fabao.CloudP));
            waitcloudMax = waitcloud;
        }
        if (npc.PropertyMgr.Practice.CurNeck.Kind == g_emGongBottleNeckType.Chance)
        {
            // Chance necks empty the NPC's ling entirely.
            npc.AddLing(-npc.LingV);
        }
        
        if (npc.PropertyMgr.Practice.CurNeck.Kind == g_emGongBottleNeckType.Gold)
        {
            // FLAG_NOLING is added only for Gold necks, and the matching SubSpecialFlag in
            // OnLeaveToil is also limited to Gold.
            npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOLING);
            effectobj = EffectPool.Instance.BindEffect(90013, npc, "RotHandle");
        }
        else
        {
            effectobj = EffectPool.Instance.BindEffect(90015, npc, "RotHandle");
        }

        npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_CANNOT_UNEQUPT);
        npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
        // LostEye is added with a count of 2, and OnLeaveToil subtracts the same 2.
        npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
        npc.IsBrokenNeck = true;



    }
    /// <summary>
    /// OnEnterToil is not run again after a load, so a running Thunder or God toil whose countdown
    /// had already finished calls BeginBroken again, and the effect object is rebound for every
    /// kind.
    /// </summary>
    protected override void OnAfterLoad(SL_Toil data)
    {
        GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
        if (State == g_emJobToilState.Runing)
        {
            
            if (neck.Kind == g_emGongBottleNeckType.Thunder ||
                        neck.Kind == g_emGongBottleNeckType.God)
            {
                if (waitcloud <= 0)
                {
                    npc.PropertyMgr.Practice.BeginBroken();
                }
            }
            if (npc.PropertyMgr.Practice.CurNeck.Kind == g_emGongBottleNeckType.Gold)
            {
                effectobj = EffectPool.Instance.BindEffect(90013, npc, "RotHandle");
            }
            else
            {
                effectobj = EffectPool.Instance.BindEffect(90015, npc, "RotHandle");
            }
        }

    }

    protected override void OnStepToil(float dt, KStateQUnit unit)
    {
        // An NPC that can no longer act ends the toil as a failure. For a Gold neck, OnLeaveToil
        // still forces the result to success.
        if (!npc.CanDoAction)
        {
            unit.IsFinished = true;
            m_bDid = false;
            return;
        }

        GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
        if (neck.Kind == g_emGongBottleNeckType.Chance)
        {
            // Progress is elapsed time over CostTime, and the toil succeeds once that time is
            // reached.
            SetProgress(unit.keeptime / neck.CostTime);

            if (unit.keeptime >= neck.CostTime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }
        else if (neck.Kind == g_emGongBottleNeckType.Gold)
        {
            NpcPractice prac = npc.PropertyMgr.Practice;
            // Ling drains at BaseAbsorbEffectGold per second, progress is the fraction of MaxLing
            // used up, and the toil succeeds when ling reaches zero.
            float ling = prac.BaseAbsorbEffectGold();
            npc.AddLing(-ling * dt);
            
            gold += prac.GoldEffectSpeed( npc.Key) * dt;
            SetProgress(1 - npc.LingV / npc.MaxLing);

            if (npc.LingV <= 0)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
            
        }
        else if (neck.Kind == g_emGongBottleNeckType.Thunder||
            neck.Kind == g_emGongBottleNeckType.God)
        {

            

            // Countdown phase. It ends exactly once, because after waitcloud drops to zero or
            // below this branch no longer runs.
            if (waitcloud > 0)
            {
                waitcloud -= dt;
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(npc.PropertyMgr.Practice.JieCloudID);
                // 随着等待时间延长
                fabao.SetJieCloudProgress(1-waitcloud/50);
                //这里触发
                if (waitcloud <= 0)
                {
                    // When the countdown ends the NPC is flagged as being struck, the weather
                    // turns overcast, the cloud is cast and the breakthrough begins.
                    npc.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING);
                    npc.world.Weather.BeginWeather("Overcast");
                    npc.FightBody.CastFabao();
                    npc.PropertyMgr.Practice.BeginBroken();
                }
            }
            else
            {
                // 直接打雷，反正只会打一次
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(npc.PropertyMgr.Practice.JieCloudID);
                // After the strike, a cloud that is gone or invalid counts as success. Otherwise
                // progress follows its remaining ling, with a negative stored damage replaced by
                // 100 before dividing.
                if (fabao == null || fabao.IsVaild == false)
                {
                    unit.IsFinished = true;
                    m_bDid = true;
                } 
                else
                {
                    if (fabao.CloudDamage < 0)
                    {
                        fabao.CloudDamage = 100;
                    }
                    SetProgress(1-fabao.Ling/fabao.CloudDamage);
                }
            }
            // Queued skills are handled on every Thunder or God step, both during the countdown
            // and after it.
            NeckSkill(dt);
        }
        else
        {
            // Neck kinds that are not handled above end at once as a failure.
            unit.IsFinished = true;
            m_bDid = false;
        }
    }


    /// <summary>
    /// The two casting animations, one picked at random when a cast starts.
    /// </summary>
    static string[] zzanis = { "zzsf02", "zzsf03" };
    /// <summary>
    /// Two-stage casting. A queued WaitCast becomes Casting, its ling is paid and its cast timer
    /// set, and later steps count the timer down. When it runs out the skill fires at the cloud
    /// (JieCloudID) if it targets enemies, or with target 0 otherwise, and the NPC goes back to
    /// sitting.
    /// </summary>
    private void NeckSkill(float dt)
    {
        if (npc.FightBody.Casting != null)
        {
            castting -= dt;
            if (castting <= 0)
            {
                FightSkillDef skill = FightMgr.Instance.GetSkillDef(npc.FightBody.Casting.Skill);
                ToilSkillCast.Cast(npc,
                    skill.TargetCamp == g_emFightSkillTargetTeam.Enemy ? npc.PropertyMgr.Practice.JieCloudID : 0);

                npc.FightBody.Casting = null;
                npc.PlayAnimation("dazuo");
            }
        }
        else if (npc.FightBody.WaitCast != null)
        {
            npc.FightBody.Casting = npc.FightBody.WaitCast;

            FightSkillDef skill = FightMgr.Instance.GetSkillDef(npc.FightBody.Casting.Skill);

            castting = FightMgr.Instance.GetSkillCastTime(skill.Name, npc);

            npc.FightBody.WaitCast = null;
            npc.PlayAnimation(zzanis[World.RandomRange(0, zzanis.Length)]);
            npc.FightBody.CostSkillLing(npc.FightBody.Casting.Skill);
        }
    }


    /// <summary>
    /// Removes every flag added on entry in matching pairs, drops any queued or running cast,
    /// recalls the treasure, and shows a closing effect: 90014 for Gold, 90016 for success and
    /// 90017 for failure.
    /// </summary>
    protected override void OnLeaveToil(KStateQUnit unit)
    {
        npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING);
        npc.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_CANNOT_UNEQUPT);
        npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
        npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
        npc.FightBody.WaitCast = null;
        npc.FightBody.Casting = null;
        npc.FightBody.RecallFaBao(false);
        npc.IsBrokenNeck = false;

        if (npc.PropertyMgr.Practice.CurNeck.Kind == g_emGongBottleNeckType.Gold)
        {
            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOLING);
            EffectPool.Instance.BindEffect(90014, npc, "RotHandle", 5f);
            // A Gold neck always counts as success here, whatever the step result was, so MakeGold
            // receives whatever gold has built up.
            m_bDid = true;
        }
        else if (m_bDid)
        {
            EffectPool.Instance.BindEffect(90016, npc, "RotHandle", 5f);
        }
        else
        {
            EffectPool.Instance.BindEffect(90017, npc, "RotHandle", 5f);
        }
        if (World.Instance.NewBee)
        {
            TeachMgr.Instance.FinishTask(14);
        }

        // On success, Gold necks turn the built-up gold into a core, and achievements and tracking
        // are recorded only for player NPCs who are not visitors. Other kinds call
        // TryBrokenNeck(1).
        if (m_bDid)
        {
            GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
            if (npc.PropertyMgr.Practice.CurNeck.Kind == g_emGongBottleNeckType.Gold)
            {
                npc.PropertyMgr.Practice.MakeGold(gold);
                if (npc.IsPlayerThing && !npc.IsVistor)
                {
                    GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.GoldDan, npc.PropertyMgr.Practice.GoldLevel, npc.PropertyMgr.Practice.Gong.Name, true);
                    UILogicMgr.Instance.ShowMiniHelp(33, true);
                    GameWatch.Instance.BuryingPoint(BuryingPointType.StartGasMeridianOrCoreFormation, 
                        new Dictionary<string, object>() { {"Name",npc.PropertyMgr.Practice.Gong.Name },
                            { "Level",npc.PropertyMgr.Practice.GoldLevel} });
                }
            }
            else
            {
                npc.PropertyMgr.Practice.TryBrokenNeck(1);
            }

            

            if (neck.Kind == g_emGongBottleNeckType.Thunder ||
                neck.Kind == g_emGongBottleNeckType.God)
            {
                if (neck.Kind == g_emGongBottleNeckType.God)
                {
                    GameWatch.Instance.Achievement.UnLockAchievement(2004);
                }

                // Ends the overcast weather that OnStepToil started when the cloud fired.
                npc.world.Weather.StopWeather("Overcast");

            }

            if (!npc.PropertyMgr.Practice.TouchNeck)
            {
                GameWatch.Instance.Achievement.UnLockAchievement(2007);
            }
        }
        else
        {
            // On failure the practice object records a failed breakthrough, and no gold is
            // applied.
            npc.PropertyMgr.Practice.BrokenNeckFailed();
        }
        // Returns the bound effect to the loader and clears the field so it is not recycled twice.
        if (effectobj != null)
        {
            ResourceLoader.Inst.Recycle(effectobj);
            effectobj = null;
        }
    }

    /// <summary>
    /// Picks the story line from the neck kind: Golding for Gold, Thundering for Thunder or God,
    /// and Brokening for everything else.
    /// </summary>
    protected override void OnNpcStoryTrigger()
    {
        GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
        if (neck.Kind == g_emGongBottleNeckType.Gold)
        {
            NpcMgr.Instance.TriggerNpcStory("Golding", npc);
        }
        else if (neck.Kind == g_emGongBottleNeckType.Thunder ||
            neck.Kind == g_emGongBottleNeckType.God)
        {
            NpcMgr.Instance.TriggerNpcStory("Thundering", npc);
        }
        else
        {
            NpcMgr.Instance.TriggerNpcStory("Brokening", npc);
        }


    }

    public override string GetToilKey()
    {
        return "brokenneck";
    }

    public override string GetDesc()
    {
        GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
        if (neck.Kind == g_emGongBottleNeckType.Gold)
        {
            return TFMgr.Get("结丹");
        }
        return string.Format(TFMgr.Get("突破瓶颈"));
    }
}
}
