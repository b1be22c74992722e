/*
 * Root object of a saved game, read and written as JSON by Newtonsoft.Json. The header fields sit
 * next to one record per manager, followed by jobs, generated esoterica, flying fabao and
 * missiles. Jobs are stored with per-item type names, so every JobBase subclass reloads as its own
 * type rather than as JobBase.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 存档根数据：每个管理器在Save中写入自己的部分，在Load/AfterLoad中取出
    /// </summary>
    public class SL_GAME
    {
        public string Version;
        public string Seed;
        public int MapSize;
        /// <summary>
        /// Mod list as it stood at save time; SL_Mods says how it is used on load.
        /// </summary>
        public SL_Mods Mods;

        public SL_World World;
        public SchoolMgr School;
        public SL_EVENTDRIVER EventDriver;
        public SL_NMSGS NMsg;
        public SL_PlACE Place;
        public SL_STORY Story;
        public SL_Repair Repair;
        public SL_TEACH Teach;
        public string ModSave;
        //热门NPC：{NPCID, 值}
        public List<int[]> HotNpc;
        //所有工作：ID -> 工作(工作之间只以ID互相引用)
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public Dictionary<int, JobBase> Jobs;
        //生成的秘籍
        public Dictionary<string, EsotericaData> Esoterica;
        //飞出的法宝与劫云
        public List<FabaoBase> Fabaos;
        public int FabaoID;
        //飞行中的投射物
        public List<MissileMgr.Missile> Missiles;
    }
}
