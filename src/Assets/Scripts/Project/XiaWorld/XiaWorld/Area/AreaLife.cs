/*
 * Marks things as inside a life area by setting IsInAreaLife to true on entry and false on leave;
 * NPC entry is ignored, and Show only passes through to the base.
 */
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaLife : AreaBase
    {
        public AreaLife()
            : base(null)
        {
        }
        protected override void OnInit(AreaTypeDef def)
        {
            //do nothing
        }
        protected override void OnThingEnter(int key, Thing thing)
        {
            thing.IsInAreaLife = true;
        }
        protected override void OnThingLeave(int key, Thing thing)
        {
            thing.IsInAreaLife = false;
        }
        protected override void OnNpcEnter(int key, Npc thing)
        {
            //do nothing
        }
        public override void Show(bool show, bool clean = true)
        {
            base.Show(show, clean);
        }
    }

}
