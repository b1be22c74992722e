/*
 * Serves as the base for commands that Npcs can witness. Seers holds the IDs of Npcs that have
 * seen the command and is saved with it, and subclasses react to each new witness through OnSee.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace XiaWorld
{
    //被可见的基类
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandCanSeeBase : Command
    {
        public Npc Caster;
        [JsonProperty] public List<int> Seers = new List<int>();

        public CommandCanSeeBase() : base()
        {
        }

        protected virtual void OnSee(Npc npc)
        {

        }


        public bool CheckSee(Npc npc)
        {
            return Seers.Contains(npc.ID);
        }
        /// <summary>
        /// Repeated calls for the same Npc ID return early, so OnSee runs at most once per ID.
        /// </summary>
        public void AddSeer(Npc npc)
        {
            if (Seers.Contains(npc.ID)) { return; }
            Seers.Add(npc.ID);
            OnSee(npc);
        }
    }
}
