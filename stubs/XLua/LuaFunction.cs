// Stand-in for xLua's XLua.LuaFunction: a Lua function held by C#, called through MoonSharp.
using System;
using MoonSharp.Interpreter;

namespace XLua
{
	public class LuaFunction : IDisposable
	{
		internal readonly LuaEnv env;
		internal Closure function;

		internal LuaFunction(LuaEnv env, Closure function)
		{
			this.env = env;
			this.function = function;
		}

		public object[] Call(params object[] args)
		{
			return env.Results(function.Call(ToLua(args)));
		}

		public TResult Func<T1, TResult>(T1 a1)
		{
			return (TResult)Invoke(new object[] { a1 }, typeof(TResult));
		}

		public void Action<T>(T a)
		{
			Invoke(new object[] { a }, typeof(void));
		}

		public void Dispose()
		{
			function = null;
		}

		DynValue[] ToLua(object[] args)
		{
			DynValue[] values = new DynValue[args == null ? 0 : args.Length];
			for (int i = 0; i < values.Length; i++)
				values[i] = env.ToLua(args[i]);
			return values;
		}

		// The body of the delegates LuaEnv makes from Lua functions: the first result converted to the asked type.
		internal object Invoke(object[] args, Type result)
		{
			DynValue value = function.Call(ToLua(args));
			return result == typeof(void) ? null : env.ToClr(value, result);
		}
	}
}
