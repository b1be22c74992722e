/*
 * Wraps an XLua table and calls its functions by name, passing the table itself as the first
 * argument so that Lua methods receive it as self. The typed CallFunction overloads convert the
 * first return value to the requested type and return the default when the table, the function or
 * the result is missing. Destory disposes of the table and clears it, after which every call
 * returns the default.
 */
using System;
using System.Globalization;
using XLua;

namespace XiaWorld
{
    //C#对象对应的Lua类实例：按名字调用表上的方法(表作为self传入)
    public class GLuaTable
    {
        private LuaTable m_cTable;

        public GLuaTable()
        {
        }

        public GLuaTable(LuaTable table)
        {
            Init(table);
        }

        public void Init(LuaTable table)
        {
            m_cTable = table;
        }

        public LuaTable GetTable()
        {
            return m_cTable;
        }

        /// <summary>
        /// Does nothing until a table has been set.
        /// </summary>
        public void Set(string key, object value)
        {
            if (m_cTable != null)
            {
                m_cTable.Set(key, value);
            }
        }

        /// <summary>
        /// Discards any return values, and does nothing when the table or the function is absent.
        /// </summary>
        public void CallFunctionNoRs(string name, params object[] args)
        {
            Call(name, args);
        }

        public TResult CallFunction<TResult>(string name)
        {
            return ToResult<TResult>(Call(name));
        }

        public TResult CallFunction<T1, TResult>(string name, T1 a1)
        {
            return ToResult<TResult>(Call(name, a1));
        }

        public TResult CallFunction<T1, T2, TResult>(string name, T1 a1, T2 a2)
        {
            return ToResult<TResult>(Call(name, a1, a2));
        }

        //表上没有这个函数时返回null
        private object[] Call(string name, params object[] args)
        {
            if (m_cTable == null)
            {
                return null;
            }
            LuaFunction func = m_cTable.Get<LuaFunction>(name);
            if (func == null)
            {
                return null;
            }
            // Puts the table in slot 0 ahead of the arguments, so Call("f", 5) runs f(table, 5).
            object[] all = new object[args.Length + 1];
            all[0] = m_cTable;
            Array.Copy(args, 0, all, 1, args.Length);
            return func.Call(all);
        }

        /// <summary>
        /// Only the first return value is used. Null or no values give default(TResult), a value
        /// already of that type is cast, and anything else goes through Convert.ChangeType with
        /// invariant culture: a double 2.5 with TResult int becomes 2 by banker's rounding, and a
        /// non-convertible value throws.
        /// </summary>
        private static TResult ToResult<TResult>(object[] rs)
        {
            if (rs == null || rs.Length == 0 || rs[0] == null)
            {
                return default(TResult);
            }
            if (rs[0] is TResult)
            {
                return (TResult)rs[0];
            }
            return (TResult)Convert.ChangeType(rs[0], typeof(TResult), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Subclasses extend cleanup by overriding OnDestory.
        /// </summary>
        public void Destory()
        {
            OnDestory();
        }

        //释放Lua表
        protected virtual void OnDestory()
        {
            if (m_cTable != null)
            {
                m_cTable.Dispose();
                m_cTable = null;
            }
        }
    }
}
