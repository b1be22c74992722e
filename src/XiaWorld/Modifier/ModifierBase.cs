/*
 * Keeps the applied value separate from the current value, so that Leave undoes exactly what was
 * applied. m_nApplied counts the stack layers actually applied. AddStack applies only the
 * difference. m_bEntered, which is saved, stops a second Enter or Leave. After load, AfterLoad
 * must run before Enter or Step, because def and Mgr are not saved.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// Modifier基类：加到NPC身上后按定义修改属性、特殊标记、技能与附带的Modifier，
    /// 每帧Step，持续时间到了或失效后由NpcPropertyMgr移除(Leave时撤销所做的修改)
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModifierBase
    {
        [JsonProperty]
        private string m_sDefName;

        //不在ModifierMgr中的定义(特性,经历带来的)随存档保存
        [JsonProperty]
        private ModifierDef m_cOwnDef;

        [JsonProperty]
        public float Scale { get; private set; }

        [JsonProperty]
        public int Stack { get; private set; }

        //持续时间(秒),小于等于0为永久
        [JsonProperty]
        public float Duration;

        [JsonProperty]
        private float m_fKeepTime;

        [JsonProperty]
        public bool FightModifier;

        [JsonProperty]
        public string ModifierDesc { get; private set; }

        [JsonProperty]
        public bool IsVaild { get; protected set; }

        //当前已生效的叠加层数
        [JsonProperty]
        private int m_nApplied;

        [JsonProperty]
        private bool m_bEntered;

        public ModifierDef def { get; private set; }

        public NpcPropertyMgr Mgr { get; private set; }

        //本条Modifier单独的名字与描述,为空时用定义中的
        [JsonProperty]
        public string Name;

        [JsonProperty]
        public string Desc;

        public ModifierBase()
        {
            IsVaild = true;
        }

        public void Init(ModifierDef d, NpcPropertyMgr mgr, float scale = 1f, int stack = 1, bool makedesc = false)
        {
            def = d;
            Mgr = mgr;
            m_sDefName = d.Name;
            // The def is stored in the save only when ModifierMgr lacks it, or when there is no
            // ModifierMgr.
            m_cOwnDef = ModifierMgr.Instance != null && ModifierMgr.Instance.HasDef(d.Name) ? null : d;
            Scale = scale;
            // At least 1, and at most MaxStack when that is above 0: stack 5 with MaxStack 3 gives
            // 3.
            Stack = Mathf.Max(1, stack);
            if (d.MaxStack > 0)
            {
                Stack = Mathf.Min(Stack, d.MaxStack);
            }
            Duration = d.Duration > 0 ? d.Duration : -1f;
            if (Duration > 0 && !string.IsNullOrEmpty(d.DurationProperty))
            {
                // Duration 60 with a property of 1.5 gives 90. A property value of 0 or below
                // gives Duration 0, which Step and GetCurDuration treat like a permanent modifier.
                Duration *= Mathf.Max(0f, mgr.GetProperty(d.DurationProperty));
            }
            m_fKeepTime = 0f;
            IsVaild = true;
            if (makedesc)
            {
                // Built once, from Scale and Stack as they are now, so later AddStack calls do not
                // change the text.
                ModifierDesc = MakeDesc();
            }
        }

        //读档后找回定义与所属
        public void AfterLoad(NpcPropertyMgr mgr)
        {
            Mgr = mgr;
            // The saved def is used first. Otherwise the def is taken from ModifierMgr by name.
            // Failing both, the modifier is marked invalid.
            if (m_cOwnDef != null)
            {
                def = m_cOwnDef;
            }
            else if (ModifierMgr.Instance.HasDef(m_sDefName))
            {
                def = ModifierMgr.Instance.GetDef(m_sDefName);
            }
            else
            {
                KLog.Warn("Modifier def lost:" + m_sDefName);
                IsVaild = false;
            }
        }

        public void Enter()
        {
            if (m_bEntered)
            {
                return;
            }
            m_bEntered = true;
            // Applies the properties and skill levels for every stack at once.
            ApplyStack(Stack);
            if (def.SpecialFlags != null)
            {
                foreach (var flag in def.SpecialFlags)
                {
                    Mgr.me.AddSpecialFlag(flag, 1);
                }
            }
            if (def.Modifiers != null)
            {
                foreach (var name in def.Modifiers)
                {
                    // Each child modifier is added once, with this modifier's scale, whatever the
                    // stack.
                    Mgr.AddModifier(name, Scale, false, 1);
                }
            }
            if (def.Moods != null)
            {
                foreach (var mood in def.Moods)
                {
                    // Moods and skill experience are given on Enter, and Leave does not take them
                    // back.
                    Mgr.MoodData.AddMood(mood);
                }
            }
            if (def.Skills != null)
            {
                foreach (var skill in def.Skills)
                {
                    if (skill.Exp > 0)
                    {
                        Mgr.SkillData.AddSkillExp(skill.Name, skill.Exp * Scale);
                    }
                }
            }
            OnEnter();
        }

        public void Leave()
        {
            if (!m_bEntered)
            {
                return;
            }
            m_bEntered = false;
            IsVaild = false;
            // Takes off the amount actually applied, which may differ from Stack.
            ApplyStack(-m_nApplied);
            if (def.SpecialFlags != null)
            {
                foreach (var flag in def.SpecialFlags)
                {
                    Mgr.me.SubSpecialFlag(flag, 1);
                }
            }
            if (def.Modifiers != null)
            {
                foreach (var name in def.Modifiers)
                {
                    // Removes each child modifier by name, as Enter added it.
                    Mgr.RemoveModifier(name, true);
                }
            }
            OnLeave();
            // The EndModifier follows only when the full duration ran out. It does not follow when
            // the modifier was removed early, was permanent or its owner is dead.
            if (Duration > 0 && m_fKeepTime >= Duration && !string.IsNullOrEmpty(def.EndModifier) && !Mgr.me.IsDeath)
            {
                Mgr.AddModifier(def.EndModifier);
            }
        }

        public void Step(float dt)
        {
            if (!IsVaild)
            {
                return;
            }
            m_fKeepTime += dt;
            OnStep(dt);
            // Duration 10 stepped at 0.5 becomes invalid on the 20th step. Only the flag is set
            // here.
            if (Duration > 0 && m_fKeepTime >= Duration)
            {
                IsVaild = false;
            }
        }

        //增减叠加层数,增加时持续时间重新计算
        public void AddStack(int n)
        {
            int max = def.MaxStack > 0 ? def.MaxStack : int.MaxValue;
            int old = Stack;
            // Stack 2 with MaxStack 3 and n = +2 gives 3, and only +1 is applied. A stack that
            // reaches 0 has nothing applied and is marked invalid.
            Stack = Mathf.Clamp(Stack + n, 0, max);
            if (m_bEntered)
            {
                ApplyStack(Stack - old);
            }
            if (n > 0)
            {
                // Any increase restarts the timer, even when the stack was already at its cap.
                m_fKeepTime = 0f;
            }
            if (Stack <= 0)
            {
                IsVaild = false;
            }
        }

        //x:已经过的比例 y:持续时间(小于0为永久)
        public Vector2 GetCurDuration()
        {
            if (Duration <= 0)
            {
                return new Vector2(0f, -1f);
            }
            // 30 seconds into 120 gives (0.25, 120).
            return new Vector2(Mathf.Clamp01(m_fKeepTime / Duration), Duration);
        }

        public string GetName()
        {
            return !string.IsNullOrEmpty(Name) ? Name : def.DisplayName;
        }

        public virtual string GetDesc()
        {
            if (!string.IsNullOrEmpty(Desc))
            {
                return Desc;
            }
            string desc = def.Desc;
            if (!string.IsNullOrEmpty(ModifierDesc))
            {
                // The generated property text goes on its own line after the def's description.
                desc = string.IsNullOrEmpty(desc) ? ModifierDesc : desc + "\n" + ModifierDesc;
            }
            return desc ?? string.Empty;
        }

        private void ApplyStack(int count)
        {
            if (count == 0)
            {
                return;
            }
            m_nApplied += count;
            // Scale 0.5 with count -2 gives -1, which takes off the values the same two layers
            // added.
            float k = Scale * count;
            if (def.Properties != null)
            {
                foreach (var p in def.Properties)
                {
                    Mgr.ModifierProperty(p.Name, p.AddV * k, p.AddP * k, p.BAddV * k, p.BAddP * k);
                }
            }
            if (def.Skills != null)
            {
                foreach (var skill in def.Skills)
                {
                    // Zero and int.MinValue levels are skipped. Levels are multiplied by the count
                    // only, not by Scale.
                    if (skill.Level != 0 && skill.Level != int.MinValue)
                    {
                        Mgr.SkillData.AddSkillLevelAddion(skill.Name, skill.Level * count);
                    }
                }
            }
        }

        private string MakeDesc()
        {
            if (def.Properties == null || def.Properties.Count == 0)
            {
                return null;
            }
            string desc = string.Empty;
            foreach (var p in def.Properties)
            {
                float k = Scale * Stack;
                desc += PropertyMgr.Instance.GetPropertyAddtionDesc(p.Name, Mgr.me, p.AddV * k, p.AddP * k, p.BAddV * k, p.BAddP * k);
            }
            return desc;
        }

        protected abstract void OnEnter();

        protected abstract void OnLeave();

        protected abstract void OnStep(float dt);
    }
}
