/*
 * Melts the item that owns the command. The worker locks the item's whole free count, walks to it
 * and idles 3 with the melting animation. When the job leaves with Did set, the item is removed
 * and Item_LingStone is dropped where it lay. The stone count comes from its LingV and, for a
 * fabao, its rate.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMelting : JobBase
    {
        public JobMelting()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();
            ItemThing item = CMD.OwnerThing as ItemThing;
            // The lock covers the item's whole free count, so the full stack is reserved for the
            // melt.
            toils.Add(new ToilLockThing(item, item.FreeCount));
            toils.Add(ToilGoto.GotoThing(item, g_emPathEndMode.Touch));
            toils.Add(new ToilIdle(3, false, TFMgr.Get("熔炼中"), "chuangong1"));

            return toils;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                UILogicMgr.Instance.ShowMiniHelp(34);
                // 成品产出
                ItemThing item = CMD.OwnerThing as ItemThing;
                // The achievement check reads the item's label and Rate before the item is
                // removed.
                if(item.def.Item.Lable == g_emItemLable.FightFabao && item.Rate >= 12)
                {
                    GameWatch.Instance.Achievement.UnLockAchievement(2003);
                }
                // The key is read before PickUp and removal and later used as the drop position.
                int key = item.Key;
                int addLing = 0;
                item.PickUp();

                // The count is floor(LingV / 500), plus Rate squared for a fabao. LingV 1250 gives
                // 2, and a fabao with Rate 3 adds 9, for 11 stones. A total of 0 drops nothing.
                addLing = Mathf.FloorToInt(item.LingV / 500f);
                if (item.IsFaBao)
                    addLing += item.Rate * item.Rate;

                ThingMgr.Instance.RemoveThing(item, false, false);
                if (addLing > 0)
                {
                    Worker.map.DropItems("Item_LingStone", null, addLing, key, true, true, 0, -1, false);
                }

                if (CMD != null)
                {
                    CMD.FinishCommand(false, false);
                }
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
