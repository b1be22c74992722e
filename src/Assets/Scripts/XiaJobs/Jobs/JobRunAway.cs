/*
 * Moves the worker away from the thing that last hit it, or in a random direction when there is
 * none, then idles 2 seconds. An init flag can make the run uninterruptible; that flag is cleared
 * on leaving.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //撤退：背离敌人跑开一段，玩家下令的撤退不被战斗打断
    [JsonObject(MemberSerialization.OptIn)]
    public class JobRunAway : JobBase
    {
        private const int RunDistance = 12;

        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = objs.Length > 0 && objs[0] is bool && (bool)objs[0];
        }

        protected override bool OnCheckFaildCondition()
        {
            return Worker.CanDoAction;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            Thing enemy = ThingMgr.Instance.FindThingByID(Worker.FightBody.LastHit);
            int x, y;
            GridMgr.Inst.Key2P(Worker.Key, out x, out y);
            Vector3 dir = enemy != null && enemy.IsValid ? (Worker.Pos - enemy.Pos) : new Vector3(World.RandomRange(-1f, 1f), World.RandomRange(-1f, 1f), 0);
            // A near-zero vector, such as when standing on the enemy's position, is replaced by +x
            // so that normalising stays defined.
            if (dir.magnitude < 0.01f)
                dir = new Vector3(1, 0, 0);
            dir = dir.normalized * RunDistance;
            // The direction is scaled to 12, added to the grid coordinates and clamped to the map.
            // For example, a worker at (10,10) with dir (0,5) aims at (10,22). The first walkable
            // node within 5 of that point becomes the goal.
            int key = GridMgr.Inst.P2Key(Mathf.Clamp(x + Mathf.RoundToInt(dir.x), 0, GridMgr.Inst.Size - 1),
                Mathf.Clamp(y + Mathf.RoundToInt(dir.y), 0, GridMgr.Inst.Size - 1), false);
            int target = 0;
            GridMgr.Inst.DoAroundKey(key, 5, (int index, int node) =>
            {
                if (!Worker.map.CheckGridWalkAble(node, false))
                    return true;
                target = node;
                return false;
            });
            if (target > 0)
                list.Add(ToilGoto.GotoGrid(target, g_emPathEndMode.OnPos, TFMgr.Get("撤退")));
            list.Add(new ToilIdle(2f, false, TFMgr.Get("撤退")));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            CantInterruptJob = false;
        }
    }
}
