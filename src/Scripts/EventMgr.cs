/*
 * Keeps one multicast handler per game event. Callers add and remove handlers per event, and a
 * trigger calls every handler added for that event, in the order they were added, with the thing
 * and the extra arguments. Init publishes the instance for global access. Destroy drops every
 * handler and clears the instance, so handlers must be registered between the two.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    //事件管理：按事件登记处理函数，事件触发时依次调用
    public class EventMgr : IManagerModule
    {
        public delegate void EventHandler(Thing t, params object[] objs);

        public static EventMgr Instance { get; private set; }

        private Dictionary<g_emEvent, EventHandler> m_mapHandlers = new Dictionary<g_emEvent, EventHandler>();

        public override void Init()
        {
            Instance = this;
        }

        public void RegisterEvent(g_emEvent e, EventHandler handler)
        {
            EventHandler old;
            m_mapHandlers.TryGetValue(e, out old);
            // old is null when the event has no entry yet, and adding a delegate to null gives the
            // handler alone. Adding the same handler twice makes it run twice per trigger.
            m_mapHandlers[e] = old + handler;
        }

        public void RemoveEvent(g_emEvent e, EventHandler handler)
        {
            EventHandler old;
            if (!m_mapHandlers.TryGetValue(e, out old))
            {
                return;
            }
            // Delegate removal takes out the last added occurrence of handler. Once nothing is
            // left, the entry is removed so the dictionary never holds a null delegate.
            old -= handler;
            if (old == null)
            {
                m_mapHandlers.Remove(e);
            }
            else
            {
                m_mapHandlers[e] = old;
            }
        }

        public void EventTrigger(g_emEvent e, Thing t = null, params object[] objs)
        {
            EventHandler handler;
            if (m_mapHandlers.TryGetValue(e, out handler))
            {
                // A null objs array, as from an explicit null argument, becomes an empty one so
                // handlers can read objs.Length without a check. If one handler throws, the
                // handlers after it in the chain do not run.
                handler(t, objs ?? new object[0]);
            }
        }

        public override void Destroy()
        {
            m_mapHandlers.Clear();
            Instance = null;
        }
    }
}
