/*
 * Runs a list of states in order. Step enters the current state once, then calls its step callback
 * and adds time while it is unfinished. When a callback marks the state finished, Step leaves it
 * and moves to the next. With m_bOnce false, the queue wraps to the first state and clears every
 * Entered flag so the states run again; otherwise it stays at the end, where CurState is null and
 * Step does nothing. Only the list, index and flag are serialized, and LoadFrom copies saved
 * progress onto a queue rebuilt with its callbacks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //状态队列：依次进入、执行、离开每个状态
    [JsonObject(MemberSerialization.OptIn)]
    public class KStateQ
    {
        [JsonProperty]
        private List<KStateQUnit> m_lisStates = new List<KStateQUnit>();

        [JsonProperty]
        private int m_nCur;

        [JsonProperty]
        private bool m_bOnce = true;

        public KStateQ()
        {
        }

        public KStateQ(List<KStateQUnit> states, bool once)
        {
            m_lisStates = states;
            m_bOnce = once;
        }

        public KStateQUnit CurState
        {
            get { return m_nCur < m_lisStates.Count ? m_lisStates[m_nCur] : null; }
        }

        public bool IsEnd
        {
            get { return m_nCur >= m_lisStates.Count; }
        }

        public void LoadFrom(KStateQ q)
        {
            if (q == null)
                return;
            m_nCur = q.m_nCur;
            for (int i = 0; i < m_lisStates.Count && i < q.m_lisStates.Count; i++)
            {
                m_lisStates[i].CopyFrom(q.m_lisStates[i]);
            }
        }

        //进入当前状态(已进入的不再进入)
        public void Enter()
        {
            KStateQUnit unit = CurState;
            if (unit == null || unit.Entered)
                return;
            unit.Entered = true;
            unit.Left = false;
            // Reset before EnterState, so the callback may mark the state finished; Step will then
            // leave it in the same call without stepping it.
            unit.IsFinished = false;
            unit.keeptime = 0;
            if (unit.EnterState != null) unit.EnterState(unit);
        }

        public void Step(float dt)
        {
            Enter();
            KStateQUnit unit = CurState;
            if (unit == null)
                return;

            if (!unit.IsFinished)
            {
                unit.keeptime += dt;
                if (unit.StateStep != null) unit.StateStep(dt, unit);
            }

            // The check against CurState skips leaving if a callback has already moved the queue,
            // for example by calling Jump2End.
            if (unit.IsFinished && CurState == unit)
            {
                Leave(unit);
                Next();
            }
        }

        public void Jump2End()
        {
            KStateQUnit unit = CurState;
            m_nCur = m_lisStates.Count;
            if (unit != null && unit.Entered)
            {
                unit.IsFinished = true;
                Leave(unit);
            }
        }

        private void Leave(KStateQUnit unit)
        {
            if (unit.Left)
                return;
            unit.Left = true;
            if (unit.LeaveState != null) unit.LeaveState(unit);
        }

        private void Next()
        {
            if (m_nCur >= m_lisStates.Count)
                return;
            m_nCur++;
            // Example: with three states and once false, after the third finishes m_nCur goes from
            // 2 to 3, then wraps to 0, and state 0 is entered again on the next Step.
            if (m_nCur >= m_lisStates.Count && !m_bOnce)
            {
                m_nCur = 0;
                for (int i = 0; i < m_lisStates.Count; i++)
                {
                    m_lisStates[i].Entered = false;
                }
            }
        }
    }
}
