/*
 * When it leaves, gives an owner that is not a player thing the FLAG_ANIMAL_LEAVEMAP special flag;
 * entering and stepping do nothing.
 */
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_GodMonster : ModifierBase
    {
        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
            if (!Mgr.me.IsPlayerThing)
                Mgr.me.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_ANIMAL_LEAVEMAP, 1);
        }

        protected override void OnStep(float dt)
        {
			
        }
    }
}
