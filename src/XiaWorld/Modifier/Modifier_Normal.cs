/*
 * A modifier whose enter, leave and step hooks all do nothing, so it adds no behavior beyond
 * ModifierBase.
 */
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Normal : ModifierBase
    {
        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
        }

        protected override void OnStep(float dt)
        {
        }
    }
}
