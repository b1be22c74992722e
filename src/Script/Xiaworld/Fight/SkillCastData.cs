/*
 * Serialisable record of a skill cast's target: only the skill name, grid key and thing ID go into
 * JSON, while the Thing reference is looked up again by ID on demand. Key and Pos follow the thing
 * while it can be found and fall back to the stored grid key otherwise.
 */
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;

namespace XiaWorld.Fight
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SkillCastData
    {
        public SkillCastData()
        {
        }

        [JsonProperty]
        public string Skill;
        [JsonProperty]
        public int TargetKey;
        [JsonProperty]
        public int ThingID;

        public Thing Thing
        {
            get
            {
                // The lookup is retried on every get while the thing isn't found; an ID of 0 means
                // no thing.
                if (_Thing == null && ThingID > 0)
                {
                    _Thing = ThingMgr.Instance.FindThingByID(ThingID);
                }
                return _Thing;
            }
            // Keeps ThingID in step with the reference, so the serialised ID always matches it.
            set
            {
                if (value == null)
                {
                    _Thing = null;
                    ThingID = 0;
                }
                else
                {
                    _Thing = value;
                    ThingID = value.ID;
                }
            }
        }

        private Thing _Thing = null;
        public int Key
        {
            get
            {
                if (Thing != null)
                    return Thing.Key;
                return TargetKey;
            }
        }

        public Vector3 Pos
        {
            get
            {
                if (Thing != null)
                    return Thing.ViewPos;
                return GridMgr.Inst.Grid2Postion(TargetKey);
            }
        }
    }
}
