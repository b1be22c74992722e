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

		public TValue Get<TKey, TValue>(TKey key)
		{
			return (TValue)env.ToClr(table.Get(env.ToLua(key)), typeof(TValue));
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
