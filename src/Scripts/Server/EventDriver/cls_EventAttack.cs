/*
 * Spawns a raid at a random map side whose level follows the school score plus fParam1; on success
 * it switches the background music and shows a help tip.
 */
using UnityEngine;

namespace XiaWorld.EventDriver
{
    public class EventAttack : EventBase
    {
        public EventAttack()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int level = (int)GameDefine.GetValueByMap(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score) + (int)data.fParam1;
            if (!SchoolMgr.Instance.Created)
            {
                // Before the school exists the level is capped at 1, so a score-derived level of 3
                // plus an fParam1 of 2 still spawns at level 1.
                level = Mathf.Min(1, level);
            }
            var bSucc = World.Instance.map.AddEnemyAtSide(string.IsNullOrEmpty(data.sParam2) ? "Human" : data.sParam2,
                (g_emThingDir)World.RandomRange(1, 5), level,
                 (g_emNpcRichLable)System.Enum.Parse(typeof(g_emNpcRichLable),data.sParam1), 60, data.fParam2 > 0 ? data.fParam2 : 100, 0, save != null ? save.param1 : 0);

            if (bSucc)
            {
                GameWatch.Instance.PlayBGM("bgmF", false, false);
                UILogicMgr.Instance.ShowMiniHelp(27, true);
            }

            return bSucc;
        }
    }
}
