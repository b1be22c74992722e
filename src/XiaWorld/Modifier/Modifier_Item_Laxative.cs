/*
 * Periodically creates one Item_Shit item on the owner's map, sets the owner's name as its author,
 * and drops it at the owner's key.
 */
using Newtonsoft.Json;
using THEDARK;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public  class Modifier_Item_Laxative : ModifierBase
    {
        /// <summary>
        /// t is serialized, so time toward the next drop survives save and load.
        /// </summary>
        [JsonProperty]private float t;

        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
        }

        protected override void OnStep(float dt)
        {
            
            t += dt;
            // A fresh threshold between 30 and 150 is drawn on every step, so t only has to pass
            // one draw and the gap between drops is not fixed.
            if (t >= World.RandomRange(30, 150))
            {
                t = 0;
               ItemThing thing = ThingMgr.Instance.AddItemThing(0,"Item_Shit",Mgr.me.map,1) as ItemThing;
               thing.Author = Mgr.me.GetName();
                Mgr.me.map.DropItem(thing, Mgr.me.Key);
            }
        }
    }
}
