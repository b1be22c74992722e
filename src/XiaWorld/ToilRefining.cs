/*
 * Crafts a fabao from the item in the NPC's hand. On enter it records the item ID, computes the
 * crafting time and pays a ling cost. When the time is up, leave calls MakeFaBao, which rolls a
 * success chance from item rate, skill, mood and bonuses and either drops a new fabao or reports
 * failure. Every leave uses up one unit of the material: an interrupted toil and a failed roll
 * both report failure, so the ling cost and the material are lost.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilRefining : ToilBase
    {
        [JsonProperty]
        private int itemID;

        [JsonProperty]
        private float costtime;

        public ToilRefining()
        {
        }
        public override string ToilAnimation
        {
            get { return "dazuo"; }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            itemID = npc.ItemInHand.ID;

            ItemThing t = ThingMgr.Instance.FindThingByID(itemID) as ItemThing;
            // costtime = (Rate×80 + LingV/100) / (1 + 0.02×Manual + speed bonus). Example: Rate 2,
            // LingV 1000, Manual 10, bonus 0 gives 170 / 1.2 ≈ 141.7.
            costtime = (t.Rate * 80 + t.LingV/100f) / (1 + 0.02f*npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual)+ npc.GetProperty("FabaoMake_SpeedAddV"));

            // Example: Rate 3 costs 9 × 500 = 4500 ling, paid on enter whatever the outcome.
            int cost = npc.ItemInHand.Rate * npc.ItemInHand.Rate * 500;
            npc.AddLing(-cost);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            SetProgress(unit.keeptime / costtime);
            if (unit.keeptime >= costtime)
            {
                m_bDid = true;
                unit.IsFinished = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (m_bDid)
            {
                MakeFaBao();
            }
            else
            {
                // An interrupted craft still consumes one unit of the material and sends the
                // failure message.
                ItemThing t = ThingMgr.Instance.FindThingByID(itemID) as ItemThing;
                t.SubCount(1);
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(2, npc, null, 0, true, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(38, new List<Thing>() { npc }, null, 1, 0, 0);
                }

                if (npc.InBuilding.View != null)
                    npc.InBuilding.View.OnWorkFinished(false);
            }
           
            // 触发新手教程
            if (World.Instance.NewBee)
            {
                // This runs on every leave while NewBee is set, successful or not.
                TeachMgr.Instance.FinishTask(24);
            }
        }

        public override string GetDesc()
        {
            return TFMgr.Get("炼器中");
        }

        public override  string GetToilKey()
        {
            return "refining";
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Refining", npc, null, ThingMgr.Instance.FindThingByID(itemID).GetName(),false,false);
        }

        private void MakeFaBao()
        {
            // Assumes the job's command is a CommandRefiningFabao, which supplies the kind of
            // fabao to make.
            g_emItemLable kind = (Job.CMD as CommandRefiningFabao).kind;

            ItemThing material = ThingMgr.Instance.FindThingByID(itemID) as ItemThing;
            // Example: Rate 2, Manual 5, mood bonus 0 and no added value give 0.6 − 0.8 + 0.5 =
            // 0.3. Higher-rate materials need more skill to reach the same chance.
            float rate = (0.6f  - 0.4f * material.Rate
                      + (0.1f) * npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual)
                        + GameDefine.MindState2Refining[npc.Needs.GetNeedLevel(g_emNeedType.MindState)] +npc.GetProperty("FabaoMake_SuccessRateAddV"));

            if (World.RandomRate(rate))
            {
                
                BuildingThing b = npc.InBuilding;
                // Luck plus a feng-shui bonus looked up by the building's FengShui value.
                float lucky = (npc.PropertyMgr.Luck *1 + GameDefine.FengShuiRefining[(int)b.FengShui]);

                // Example: lucky 2 draws from −10 to 20, so rang falls between 0.9 and 1.2.
                float rang = 1 + World.RandomRange(lucky * (-5), lucky * 10) / 100;
                float lingRate = npc.GetProperty("FabaoMake_LingInheritRateAddV") * GameDefine.MindState2RefiningRate[npc.Needs.GetNeedLevel(g_emNeedType.MindState)] *rang;
                float qAdd = npc.GetProperty("FabaoMake_QualityAddV") + npc.GetProperty("MadeQualityAddValue") + npc.GetProperty("ManufactureExpectQuality") * World.RandomRange(npc.GetProperty("ManufactureRealQualityPercentMin"), npc.GetProperty("ManufactureRealQualityPercentMax"));
                // The chance scales with the MindState need value divided by 50, so a value of 50
                // leaves the base chance unchanged.
                float sp = npc.GetProperty("FabaoMake_TwelveRateChance") * npc.Needs.GetNeedValue(g_emNeedType.MindState) / 50;
                ItemThing fb = ThingMgr.Instance.AddFaBao(material, kind, lingRate, qAdd, sp);
                fb.SetName(ThingMgr.Instance.RandomFabaoName(material, SchoolMgr.Instance.PrestigeRank));
                //法宝不自动拿到身上
				fb.NeedClick = true;
                fb.Author = npc.GetName();
                // Dropped on the NPC's cell; with NeedClick set it waits to be clicked instead of
                // going onto the NPC.
                npc.map.DropItem(fb, npc.Key, true, true, false, false, 0);
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(3, fb, npc.GetName(), 0, true, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(38, new List<Thing>() { fb }, npc.GetName(), 0, 0, 0);
                }

                SchoolMgr.Instance.AddSchoolData(g_emSchoolData.Fabao, 1);
                // Achievements for a fabao of rate 12 or higher and for a quality of exactly 1.0.
                if (fb.Rate >= 12) GameWatch.Instance.Achievement.UnLockAchievement(2001);
                if (fb.GetQuality() == 1.0f)  GameWatch.Instance.Achievement.UnLockAchievement(2000);
                // Example: a rate 4 fabao gives 160 tree experience.
                npc.PropertyMgr.Practice.AddTreeExp(fb.Rate * fb.Rate * 10);
                
                if (npc.InBuilding.View != null)
                    npc.InBuilding.View.OnWorkFinished(true);

                GameWatch.Instance.BuryingPoint(BuryingPointType.Refining,
                    new Dictionary<string, object>
                    {
                        { "Stuff", material.GetName() }, //材料名
                        { "Rate", fb.Rate }, //产出品级
                    });

                NpcMgr.Instance.TriggerNpcStory("RefiningSucceed", npc, null, fb.GetName(),false,false);
            }
            else
            {
                // A failed roll still gives a flat 30 tree experience.
                npc.PropertyMgr.Practice.AddTreeExp(30);
                NpcMgr.Instance.TriggerNpcStory("RefiningFailed", npc, null, material.GetName(), false, false);

                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(2, npc, null, 0, true, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(38, new List<Thing>() { npc }, null, 1, 0, 0);
                }

                if (npc.InBuilding.View != null)
                    npc.InBuilding.View.OnWorkFinished(false);

                GameWatch.Instance.BuryingPoint(BuryingPointType.Refining,0);
            }
            // The count and the material use below apply to success and failure alike.
            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Refining_Count, 1);
            material.SubCount(1);
        }
    }
}
