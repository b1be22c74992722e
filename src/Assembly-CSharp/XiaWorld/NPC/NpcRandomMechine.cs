/*
 * Builds NPCs that are not yet on the map. RandomNpc creates an empty NPC from the race template
 * and rolls its age, sex and name. It then applies backstories, and for Wisdom races adds a random
 * feature and a random number of experiences, before resetting health. MakeReincarnateNpc calls
 * RandomNpc with a reincarnation record's names, sex and stories, then overrides its age, looks,
 * features and experiences. Finally it links relations to living or only remembered people.
 */
using System;
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 生成Npc: 种族定义,随机的年龄性别名字五系,背景故事,特性与经历; 以及轮回身
    /// </summary>
    public static class NpcRandomMechine
    {
        /// <summary>
        /// 生成一个还未放到地图上的Npc(之后由NpcMgr.AddNpc放下)
        /// stories: 指定的背景故事ID, 为空时按种族随机
        /// isLead: 轮回者/主角
        /// </summary>
        public static Npc RandomNpc(string race, g_emNpcSex sex = g_emNpcSex.None, int seed = 0, List<int> stories = null, string prefix = null, string suffix = null, bool isLead = false, int school = 0)
        {
            RaceDef def = NpcMgr.Instance.GetRaceDef(race);
            Npc npc = ThingMgr.Instance.AddEmptyNpcThing(def.Template);
            // A seed of 0 means none was given, so a fresh one from 1 upward is drawn; a caller
            // cannot ask for seed 0 itself.
            npc.Seed = seed != 0 ? seed : World.RandomRange(1, int.MaxValue);
            npc.IsLead = isLead;
            npc.ComeNpc = isLead;
            npc.SchoolID = school;
            npc.InitNpc(def, true, false, false, g_emNpcSex.None);

            NpcPropertyMgr pm = npc.PropertyMgr;
            // Races whose HasGenders is 0 or less are always made male, whatever sex was
            // requested.
            pm.RandomAgeSexAndName(def.HasGenders > 0 ? sex : g_emNpcSex.Male, true);
            if (!string.IsNullOrEmpty(prefix) || !string.IsNullOrEmpty(suffix))
            {
                pm.ChangeName(prefix ?? pm.PrefixName, suffix ?? pm.SuffixName);
            }

            List<NpcBackstoryData> list = new List<NpcBackstoryData>();
            if (stories != null)
            {
                foreach (int id in stories)
                {
                    NpcBackstoryData story = NpcMgr.Instance.GetStory(id);
                    if (story != null)
                        list.Add(story);
                }
            }
            else
            {
                foreach (g_emBackstoryGrades grades in Enum.GetValues(typeof(g_emBackstoryGrades)))
                {
                    // One random story per grade value, limited by sex and race; the last flag is
                    // true only while a world exists and is on day 0.
                    NpcBackstoryData story = NpcMgr.Instance.GetRandomStory(grades, npc.Sex, race, World.Instance != null && World.Instance.DayCount == 0);
                    if (story != null)
                        list.Add(story);
                }
            }
            foreach (var story in list)
            {
                pm.EffectStory(story, true);
                // Ages the NPC up to the story's starting age; e.g. age 16 with BeginYear 20 adds
                // 4 years, and older NPCs are left alone.
                if (npc.Age < story.BeginYear)
                    pm.AddAge(story.BeginYear - npc.Age);
            }

            if (def.RaceType == g_emNpcRaceType.Wisdom)
            {
                string feature = NpcMgr.Instance.FeatureMgr.GetRandomFeature();
                if (!string.IsNullOrEmpty(feature))
                    pm.AddFeature(feature);
                NpcMgr.Instance.ExperienceMgr.RandomNpcExperiences(npc, World.RandomRange(0, 4), isLead);
            }
            npc.RestHp();
            return npc;
        }

        /// <summary>
        /// 按轮回身数据生成Npc(Settings/Npc/Reincarnate)
        /// </summary>
        public static Npc MakeReincarnateNpc(int id)
        {
            ReincarnateData data = NpcMgr.Instance.GetReincarnateDataByID(id);
            if (data == null)
            {
                KLog.Warn("Cant find Reincarnate:" + id);
                // An unknown ID still yields an NPC: a plain random Human with no reincarnation
                // link, after a warning.
                return RandomNpc("Human");
            }
            List<int> stories = new List<int>();
            foreach (int s in new int[] { data.BackStory1, data.BackStory2, data.BackStory3 })
            {
                // Story slots of 0 or less are empty. If all three are empty, null is passed, so
                // random stories are rolled instead of none.
                if (s > 0)
                    stories.Add(s);
            }
            Npc npc = RandomNpc("Human", data.Sex, 0, stories.Count > 0 ? stories : null, data.LastName, data.FristName, true);
            npc.Reaincarnate = id;
            NpcPropertyMgr pm = npc.PropertyMgr;
            if (data.Age > 0)
                pm.AddAge(data.Age - npc.Age);
            if (data.BodyType != g_emNpcBodyType.None)
                npc.BodyType = data.BodyType;
            if (data.Hair > 0)
                npc.HairID = data.Hair;
            if (data.Beard > 0)
                npc.HuziID = data.Beard;
            // For BodyColor a negative value means unset, so 0 is a real colour, unlike Hair and
            // Beard, where 0 means unset.
            if (data.BodyColor >= 0)
                npc.BodyColor = data.BodyColor;
            if (data.Features != null)
            {
                foreach (string f in data.Features)
                    pm.AddFeature(f);
            }
            if (data.Experiences != null)
            {
                foreach (string e in data.Experiences)
                    pm.AddExperience(e);
            }
            if (data.Relations != null)
            {
                foreach (var kv in data.Relations)
                {
                    // A valid NPC already carrying that reincarnation ID gets a real relation.
                    // Otherwise, if that record exists, only its names, sex and age gap are kept;
                    // e.g. other Age 40 and this Age 25 gives 15.
                    Npc other = FindReincarnateNpc(kv.Key);
                    if (other != null)
                    {
                        pm.RelationData.AddRelationShip(other, kv.Value);
                        continue;
                    }
                    ReincarnateData od = NpcMgr.Instance.GetReincarnateDataByID(kv.Key);
                    if (od != null)
                        pm.RelationData.AddRelationShip(kv.Value, od.LastName, od.FristName, od.Sex, od.Age - data.Age);
                }
            }
            return npc;
        }

        /// <summary>
        /// Returns the first valid NPC carrying that reincarnation ID, or null.
        /// </summary>
        private static Npc FindReincarnateNpc(int id)
        {
            foreach (Npc npc in ThingMgr.Instance.NpcList)
            {
                if (npc.Reaincarnate == id && npc.IsValid)
                    return npc;
            }
            return null;
        }
    }
}
