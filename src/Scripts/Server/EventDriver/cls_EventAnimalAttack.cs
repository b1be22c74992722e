/*
 * Spawns attacking creatures of the kind named in sParam1 at a random map side, with a count drawn
 * between fParam1 and fParam2, and returns whether spawning succeeded.
 */
using UnityEngine;

namespace XiaWorld.EventDriver
{
    public class EventAnimalAttack : EventBase
    {
        public EventAnimalAttack()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            var bSucc = World.Instance.map.AddEnemyAtSide(data.sParam1,
                (g_emThingDir)World.RandomRange(1, 5), 0,
                g_emNpcRichLable.Normal, 60, 300, World.RandomRange((int)(data.fParam1), (int)(data.fParam2) + 1));
            return bSucc;


        }
    }
}
