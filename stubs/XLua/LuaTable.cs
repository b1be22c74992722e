// Stand-in for xLua's XLua.LuaTable: a Lua table held by C#, read and written through the MoonSharp table it wraps.
using System;
using MoonSharp.Interpreter;

namespace XLua
{
	public class LuaTable : IDisposable
	{
		internal readonly LuaEnv env;
		internal Table table;

		internal LuaTable(LuaEnv env, Table table)
		{
			this.env = env;
			this.table = table;
		}

		public TValue Get<TValue>(string key)
		{
			return Get<string, TValue>(key);
		}

		// As xLua's lua_gettable: a key the table lacks is looked up through its metatable's __index.
		public TValue Get<TKey, TValue>(TKey key)
		{
			DynValue k = env.ToLua(key);
			DynValue v = table.Get(k);
			for (Table t = table; v.IsNil() && t.MetaTable != null; )
			{
				DynValue index = t.MetaTable.Get("__index");
				if (index.Type == DataType.Function)
					v = env.script.Call(index, DynValue.NewTable(t), k);
				else if (index.Type == DataType.Table)
				{
					t = index.Table;
					v = t.Get(k);
					continue;
				}
				break;
			}
			return (TValue)env.ToClr(v, typeof(TValue));
		}

		public void Get<TKey, TValue>(TKey key, out TValue value)
		{
			value = Get<TKey, TValue>(key);
		}

		public void Set<TKey, TValue>(TKey key, TValue value)
		{
			table.Set(env.ToLua(key), env.ToLua(value));
		}

		// Calls back for each pair whose key and value are of the asked types, as xLua does.
		public void ForEach<TKey, TValue>(Action<TKey, TValue> action)
		{
			foreach (TablePair pair in table.Pairs)
			{
				object key, value;
				try
				{
					key = env.ToClr(pair.Key, typeof(TKey));
					value = env.ToClr(pair.Value, typeof(TValue));
				}
				catch (ScriptRuntimeException)
				{
					continue;
				}
				if (key is TKey && (value is TValue || value == null && default(TValue) == null))
					action((TKey)key, (TValue)value);
			}
		}

		public void Dispose()
		{
			table = null;
		}
	}
}
