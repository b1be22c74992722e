/*
 * When the in-game day changes after the first recorded one, moves the owner's ZhuJiValue into a
 * linked disciple NPC's practice and tree experience. It then adds that value's negative to the
 * owner and gives the owner a mood and the NPC a modifier. The NPC's validity is checked only on
 * these day changes, so the modifier can linger until the next one.
 */
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_AbsorbGong_6 : ModifierBase
    {
        [JsonProperty]
        public int npcid;

        [JsonProperty]
        public int day = 0;

        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
            

        }

        protected override void OnStep(float dt)
        {
            if (day == 0)
                day = Mgr.me.world.DayCount;
            else if (day != Mgr.me.world.DayCount)
            {
                day = Mgr.me.world.DayCount;
            
                // The NPC is looked up only after a day change, so every other step costs one
                // comparison.
                var npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
                if (npc == null || npc.IsDeath || npc.AtG == false || !npc.IsDisciple 
						|| Mgr.me.Rank==g_emNpcRank.Disciple)
                {
							
                    IsVaild = false;
                    return;
                }

                if(!npc.IsHide)
                
                {

                    npc.PropertyMgr.Practice.AddPractice(Mgr.me.PropertyMgr.Practice.ZhuJiValue);

                    npc.PropertyMgr.Practice.AddTreeExp(Mgr.me.PropertyMgr.Practice.ZhuJiValue);
                    // Both additions above read the same value before the owner's pool is reduced
                    // by it.
                    Mgr.me.PropertyMgr.Practice.AddZhuJi(-Mgr.me.PropertyMgr.Practice.ZhuJiValue);
                    Mgr.me.AddMood("AfterAbsorbGong_6");
                    npc.AddModifier("Gong_HunTin_Self", 1, false, 1);
                }
               
            }
        }
    }
}
