/*
 * Tracks every projectile launched by missile-shaped skills and advances each one in Step until it
 * arrives, then applies the hit through ToilSkillCast.Hit. A missile stores only ids and
 * coordinates, so it serializes with Json.NET and is looked up again on every tick. Its end point
 * is recomputed each step, so it follows a moving target. Save copies the list into the save data,
 * Load restores it, and AfterLoad rebuilds Pos, which is not saved.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 投射物管理：技能放出的投射物飞向目标(物体,格子或法宝),到达后命中
    /// </summary>
    public class MissileMgr
    {
        /// <summary>
        /// 飞行中的投射物
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class Missile
        {
            /// <summary>
            /// The skill is kept by name and looked up through FightMgr on each step. If that
            /// lookup fails, the missile is dropped.
            /// </summary>
            [JsonProperty] public string Skill;
            [JsonProperty] public int CasterID;
            [JsonProperty] public int TargetID;
            /// <summary>
            /// Grid key used as the destination when neither FabaoID nor TargetID is set.
            /// </summary>
            [JsonProperty] public int TargetKey;
            [JsonProperty] public int FabaoID;
            [JsonProperty] public float BeginX;
            [JsonProperty] public float BeginY;
            /// <summary>
            /// Last known end point. GetTargetPos falls back to it once the target can no longer be
            /// found.
            /// </summary>
            [JsonProperty] public float EndX;
            [JsonProperty] public float EndY;
            /// <summary>
            /// Fraction of the flight already covered, from 0 to 1.
            /// </summary>
            [JsonProperty] public float Progress;
            /// <summary>
            /// Seconds in flight. Once this passes FightDefine.MISSILE_KEEPTIME, the missile is
            /// removed without hitting.
            /// </summary>
            [JsonProperty] public float KeepTime;

            /// <summary>
            /// Pos has no JsonProperty, so it is lost on save and rebuilt in AfterLoad.
            /// </summary>
            public Vector3 Pos;
        }

        private List<Missile> m_lisMissiles = new List<Missile>();
        /// <summary>
        /// Scratch copy that lets Step remove finished missiles from m_lisMissiles while it
        /// iterates.
        /// </summary>
        private List<Missile> m_lisStep = new List<Missile>();

        public void Init()
        {
            m_lisMissiles.Clear();
        }

        //caster向目标放出skill的投射物
        public void Shoot(Npc caster, FightSkillDef skill, Thing target, int key, FabaoBase fabao)
        {
            Vector3 begin = caster.ViewPos;
            Missile m = new Missile()
            {
                Skill = skill.Name,
                CasterID = caster.ID,
                TargetID = target != null ? target.ID : 0,
                TargetKey = key,
                FabaoID = fabao != null ? fabao.ID : 0,
                BeginX = begin.x,
                BeginY = begin.y,
                Pos = begin,
            };
            // The end point is stored at launch so a fallback exists even if the target disappears
            // before the first step.
            Vector3 end = GetTargetPos(m);
            m.EndX = end.x;
            m.EndY = end.y;
            m_lisMissiles.Add(m);
        }

        //目标在移动时跟着目标
        private Vector3 GetTargetPos(Missile m)
        {
            // A fabao takes priority over TargetID, and TargetID over TargetKey. If the chosen
            // fabao or thing is not found, the stored end point is used; the next kind of target
            // is not tried.
            if (m.FabaoID > 0)
            {
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(m.FabaoID);
                if (fabao != null)
                {
                    return fabao.Pos;
                }
            }
            else if (m.TargetID > 0)
            {
                Thing t = ThingMgr.Instance.FindThingByID(m.TargetID);
                if (t != null && t.IsValid)
                {
                    return t.ViewPos;
                }
            }
            else if (m.TargetKey > 0)
            {
                return GridMgr.Inst.Grid2Postion(m.TargetKey);
            }
            return new Vector3(m.EndX, m.EndY, 0f);
        }

        public void Step(float dt)
        {
            m_lisStep.AddRange(m_lisMissiles);
            foreach (var m in m_lisStep)
            {
                if (StepMissile(m, dt))
                {
                    m_lisMissiles.Remove(m);
                }
            }
            m_lisStep.Clear();
        }

        //飞到了(或失效)返回true
        private bool StepMissile(Missile m, float dt)
        {
            m.KeepTime += dt;
            FightSkillDef skill = FightMgr.Instance.GetSkillDef(m.Skill);
            Npc caster = ThingMgr.Instance.FindThingByID(m.CasterID) as Npc;
            if (skill == null || caster == null || m.KeepTime > FightDefine.MISSILE_KEEPTIME)
            {
                return true;
            }
            Vector3 begin = new Vector3(m.BeginX, m.BeginY, 0f);
            Vector3 end = GetTargetPos(m);
            m.EndX = end.x;
            m.EndY = end.y;
            // Speed falls back to 15 when the skill has no Missile data or its speed is not
            // positive.
            float speed = skill.Missile != null && skill.Missile.Speed > 0 ? skill.Missile.Speed : 15f;
            // Progress grows by speed*dt divided by the begin-to-end distance. The distance is
            // clamped to at least 0.1 so a target on top of the caster gives no division by zero.
            // For example, speed 15, dt 0.1 and distance 6 add 0.25 per step, so the hit lands on
            // the fourth step.
            float dis = Mathf.Max(0.1f, Vector3.Distance(begin, end));
            m.Progress = Mathf.Min(1f, m.Progress + speed * dt / dis);
            //弧线飞行
            float arc = skill.Missile != null ? skill.Missile.p2 * 0.1f : 0f;
            // The arc adds p2*0.1*sin(progress*pi) along the up axis. It is zero at both ends and
            // peaks halfway, so p2 = 10 gives a 1-unit peak.
            m.Pos = Vector3.Lerp(begin, end, m.Progress) + Vector3.up * (arc * (float)System.Math.Sin(m.Progress * System.Math.PI));
            if (m.Progress < 1f)
            {
                return false;
            }
            // Target and fabao are looked up again at impact. Either may be null, and the hit is
            // still applied at the end point.
            Thing target = m.TargetID > 0 ? ThingMgr.Instance.FindThingByID(m.TargetID) : null;
            FabaoBase fabao = m.FabaoID > 0 ? FightMgr.Instance.FabaoMgr.GetFaBao(m.FabaoID) : null;
            ToilSkillCast.Hit(caster, skill, end, target, fabao);
            return true;
        }

        public void Save(SL_GAME data)
        {
            // The save data gets its own list, so later adds to and removals from m_lisMissiles
            // don't change it.
            data.Missiles = new List<Missile>(m_lisMissiles);
        }

        public IEnumerator Load(SL_GAME data)
        {
            m_lisMissiles.Clear();
            if (data.Missiles != null)
            {
                // Loaded missiles get their Pos only later, in AfterLoad.
                m_lisMissiles.AddRange(data.Missiles);
            }
            yield break;
        }

        public void AfterLoad(SL_GAME data)
        {
            foreach (var m in m_lisMissiles)
            {
                // Pos is rebuilt on the straight line without the arc. The next Step recomputes it
                // in full.
                m.Pos = Vector3.Lerp(new Vector3(m.BeginX, m.BeginY, 0f), new Vector3(m.EndX, m.EndY, 0f), m.Progress);
            }
        }

        public void Destroy()
        {
            m_lisMissiles.Clear();
        }
    }
}
