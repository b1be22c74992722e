/*
 * Stores a place name from objs[0] and an optional flag from objs[1], which stays false when only
 * one argument is passed. Any Npc may take this command.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandGoMapExplore : Command
    {
        [JsonProperty] public string place;
        [JsonProperty] public bool istary;

        public CommandGoMapExplore() : base()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            place = (string)objs[0];
            if(objs.Length > 1) {  istary = (bool)objs[1]; }
        }
        protected override bool CouldBeFind(Npc npc)
        {

            return true;
        }
    }
}
