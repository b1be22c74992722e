/*
 * Tracks one pastime for one NPC. DoFun turns play time into fun need and optional skill
 * experience, at a rate cut by Boring, and then raises Boring. Step lets Boring decay while the
 * pastime is idle. NpcFun creates these objects and steps each of them.
 */
namespace XiaWorld
{
    /// <summary>
    /// Npc的一种娱乐: 玩得越多越无聊, 不玩时慢慢恢复
    /// </summary>
    public class FunBase
    {
        public int ID;
        public FunDef def;
        public NpcFun Owner;
        public float Boring;        // 0~1

        public string Name
        {
            get { return def.Name; }
        }

        public float Efficiency
        {
            // float.MinValue marks an unset efficiency and counts as 1; e.g. Efficiency 2 with
            // Boring 0.25 gives 1.5 per second.
            get { return (def.Efficiency == float.MinValue ? 1f : def.Efficiency) * (1f - Boring); }
        }

        /// <summary>
        /// 玩dt秒: 增加娱乐需求值与技能经验, 返回增加的娱乐值
        /// </summary>
        public float DoFun(float dt)
        {
            Npc npc = Owner.me;
            float v = Efficiency * dt;
            npc.Needs.AddNeedValue(g_emNeedType.Fun, v);
            if (def.AddExpSkill != g_emNpcSkillType.None && def.AddExp > 0f)
            {
                npc.PropertyMgr.SkillData.AddSkillExp(def.AddExpSkill, def.AddExp * dt);
            }
            // Boring rises ten times faster than Step lowers it: 500 seconds of play take it from
            // 0 to 1, and 5000 idle seconds bring it back.
            Boring = UnityEngine.Mathf.Min(1f, Boring + dt * 0.002f);
            return v;
        }

        public void Step(float dt)
        {
            if (Boring > 0f)
                Boring = UnityEngine.Mathf.Max(0f, Boring - dt * 0.0002f);
        }
    }
}
