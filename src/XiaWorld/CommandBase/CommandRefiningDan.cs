/*
 * Reads a string from objs[0] and the ID of the Npc in objs[1]. Neither field has JsonProperty, so
 * under opt-in serialization neither is saved. The command never reports itself removable and
 * accepts any Npc the base check accepts.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandRefiningDan : Command
    {
        string danf;
        int acterID;
        public CommandRefiningDan() : base()
        {
        }

        #region Init
        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            danf =(string)objs[0];
            acterID = (objs[1] as Npc).ID;
        }
        #endregion

        #region Calc
        protected override bool CheckRemoveAble()
        {
            return false;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }

            return true;
        }
        #endregion
    }
}
