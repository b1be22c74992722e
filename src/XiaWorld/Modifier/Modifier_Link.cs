/*
 * Links owners into a chain. Each Modifier_Link holds the ID of the NPC it points to in Link and
 * the ID of the NPC pointing back in Follow. SetLink points this owner at an NPC and writes this
 * owner into that NPC's SysNewYearLink modifier's Follow. GetLastLink walks Link from NPC to NPC
 * through their SysNewYearLink modifiers and returns the last one it can reach. GetLink zeroes
 * Link when its target is missing, invalid, not AtG or dead, which cuts the chain there.
 */
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Link : ModifierBase
    {
        [JsonProperty] public int Link;
        [JsonProperty] public int Follow;

        public Npc GetLink()
        {
            var npc = ThingMgr.Instance.FindThingByID(Link) as Npc;
            if (npc == null || !npc.IsValid || !npc.AtG || npc.IsDeath)
            {
                Link = 0;
                return null;
            }
            return npc;
        }
        
        public void SetLink(Npc npc)
        {
            if (npc == null || !npc.IsValid || !npc.AtG || npc.IsDeath)
            {

                return;
            }
            Link = npc.ID;
            // The target must already carry a SysNewYearLink modifier of this type, because Last
            // is dereferenced directly.
            var Last = npc.PropertyMgr.FindModifier("SysNewYearLink") as Modifier_Link;
            Last.Follow = Mgr.me.ID;
            
        }

        public Npc GetLastLink()
        {
            Npc npc = Mgr.me;
            if (Link > 0)
            {
                var follow = GetLink();
                if (follow != null)
                {
                    var Last = follow.PropertyMgr.FindModifier("SysNewYearLink") as Modifier_Link;
                    npc = follow;
                    // With A linked to B, B to C, and C's Link at 0, the walk starts at B, reaches
                    // C through B's modifier, finds C's GetLink null and returns C. With no link
                    // at all, the owner itself is returned.
                    while (Last!=null)
                    {
                        // The first GetLink call may zero that modifier's Link, which ends the
                        // walk at the current NPC.
                        if (Last.GetLink() != null)
                        {
                            npc = Last.GetLink();
                            Last = npc.PropertyMgr.FindModifier("SysNewYearLink") as Modifier_Link;
                        }
                        else
                            break;
                    }

                }

               
                
            }
            return npc;
        }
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
