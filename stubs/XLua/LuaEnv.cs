// Stand-in for xLua's XLua.LuaEnv (Tencent's Lua binding for Unity, served by no registry): a Lua state that hands on
// to MoonSharp, a Lua interpreter in pure C#. C# objects go to Lua as MoonSharp user data (types registered
// automatically), Lua tables and functions come back as LuaTable, LuaFunction or the delegate type asked for.
// As in xLua, `print` goes to Debug.Log, and the global `CS` reaches the game's [LuaCallCSharp] classes by full name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace XLua
{
	public class LuaEnv : IDisposable
	{
		public delegate byte[] CustomLoader(ref string filepath);

		static readonly Dictionary<Script, LuaEnv> envs = new Dictionary<Script, LuaEnv>();

		internal Script script;
		readonly List<CustomLoader> loaders = new List<CustomLoader>();

		static LuaEnv()
		{
			// MoonSharp takes a process that has UnityEngine types for Unity and limits it (no io, no os); this one is plain .NET.
			Script.GlobalOptions.Platform = new StandardPlatformAccessor();
			UserData.RegistrationPolicy = MoonSharp.Interpreter.Interop.InteropRegistrationPolicy.Automatic;
			// C# methods called from Lua that take a LuaTable or LuaFunction get them from the Lua values.
			var converters = Script.GlobalOptions.CustomConverters;
			converters.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(Of(v.Table.OwnerScript), v.Table));
			converters.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), v => new LuaFunction(Of(v.Function.OwnerScript), v.Function));
			converters.SetClrToScriptCustomConversion<LuaTable>((s, t) => DynValue.NewTable(t.table));
			converters.SetClrToScriptCustomConversion<LuaFunction>((s, f) => DynValue.NewClosure(f.function));
		}

		public LuaEnv()
		{
			script = new Script(CoreModules.Preset_Complete);
			script.Options.ScriptLoader = new Loader(this);
			script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
			script.Globals["CS"] = CS(script);
			lock (envs)
				envs[script] = this;
			Global = new LuaTable(this, script.Globals);
		}

		public LuaTable Global { get; private set; }

		// xLua's CS table: a table a namespace, holding each [LuaCallCSharp] class of the loaded assemblies for its static members.
		static Table CS(Script script)
		{
			Table cs = new Table(script);
			IEnumerable<Type> types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes());
			foreach (Type type in types.Where(t => t.IsDefined(typeof(LuaCallCSharpAttribute), false)))
			{
				Table t = cs;
				foreach (string part in (type.Namespace ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (t.Get(part).Type != DataType.Table)
						t[part] = new Table(script);
					t = t.Get(part).Table;
				}
				t[type.Name] = UserData.CreateStatic(type);
			}
			return cs;
		}

		static LuaEnv Of(Script script)
		{
			lock (envs)
				return envs[script];
		}

		// Loaders are asked in the order they were added by `require`; the first that gives bytes wins.
		public void AddLoader(CustomLoader loader)
		{
			loaders.Add(loader);
		}

		public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
		{
			DynValue result = script.DoString(chunk, env == null ? null : env.table, chunkName);
			return Results(result);
		}

		// The periodic collection step: Lua's own collectgarbage.
		public void Tick()
		{
			script.Call(script.Globals.Get("collectgarbage"), "step");
		}

		public void Dispose()
		{
			if (script == null)
				return;
			lock (envs)
				envs.Remove(script);
			script.Globals.Clear();
			script = null;
			Global = null;
		}

		// What a chunk or a call returned, as xLua gives it: null for nothing, else one object a value.
		internal object[] Results(DynValue result)
		{
			if (result.Type == DataType.Void)
				return null;
			if (result.Type == DataType.Tuple)
				return result.Tuple.Select(v => ToClr(v, typeof(object))).ToArray();
			return new object[] { ToClr(result, typeof(object)) };
		}

		internal DynValue ToLua(object value)
		{
			if (value == null)
				return DynValue.Nil;
			if (value is Enum)
				return DynValue.NewNumber(Convert.ToDouble(value));
			return DynValue.FromObject(script, value);
		}

		internal object ToClr(DynValue value, Type type)
		{
			if (value.Type == DataType.Tuple)
				value = value.Tuple.Length > 0 ? value.Tuple[0] : DynValue.Nil;
			if (value.IsNil() || value.Type == DataType.Void)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(object))
			{
				switch (value.Type)
				{
					case DataType.Boolean: return value.Boolean;
					case DataType.String: return value.String;
					case DataType.Number:
						double n = value.Number;
						if (Math.Floor(n) == n && n >= long.MinValue && n <= long.MaxValue)
							return (long)n;
						return n;
					case DataType.Table: return new LuaTable(this, value.Table);
					case DataType.Function: return new LuaFunction(this, value.Function);
					case DataType.UserData: return value.UserData.Object;
				}
				return value.ToObject();
			}
			if (type == typeof(LuaTable))
				return value.Type == DataType.Table ? new LuaTable(this, value.Table) : null;
			if (type == typeof(LuaFunction))
				return value.Type == DataType.Function ? new LuaFunction(this, value.Function) : null;
			if (typeof(Delegate).IsAssignableFrom(type) && value.Type == DataType.Function)
				return MakeDelegate(type, new LuaFunction(this, value.Function));
			if (value.Type == DataType.Number && type.IsEnum)
				return Enum.ToObject(type, (long)value.Number);
			if (value.Type == DataType.UserData && type.IsInstanceOfType(value.UserData.Object))
				return value.UserData.Object;
			return value.ToObject(type);
		}

		static readonly MethodInfo invoke = typeof(LuaFunction).GetMethod("Invoke", BindingFlags.Instance | BindingFlags.NonPublic);

		// A delegate of the asked type whose body calls the Lua function, the arguments and the result converted.
		static Delegate MakeDelegate(Type type, LuaFunction function)
		{
			MethodInfo signature = type.GetMethod("Invoke");
			ParameterExpression[] parameters = signature.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			Expression args = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
			Expression call = Expression.Call(Expression.Constant(function), invoke, args, Expression.Constant(signature.ReturnType, typeof(Type)));
			Expression body = signature.ReturnType == typeof(void) ? call : Expression.Convert(call, signature.ReturnType);
			return Expression.Lambda(type, body, parameters).Compile();
		}

		// `require` hands the module name to the added loaders as it is ('Scripts/main.lua' stays a path).
		class Loader : ScriptLoaderBase
		{
			readonly LuaEnv env;

			public Loader(LuaEnv env)
			{
				this.env = env;
			}

			byte[] Find(ref string name)
			{
				foreach (CustomLoader loader in env.loaders)
				{
					string path = name;
					byte[] bytes = loader(ref path);
					if (bytes != null)
					{
						name = path;
						return bytes;
					}
				}
				return null;
			}

			public override string ResolveModuleName(string modname, Table globalContext)
			{
				string name = modname;
				return Find(ref name) != null ? modname : null;
			}

			public override bool ScriptFileExists(string name)
			{
				return Find(ref name) != null;
			}

			public override object LoadFile(string file, Table globalContext)
			{
				byte[] bytes = Find(ref file);
				if (bytes == null)
					throw new ScriptRuntimeException("module '" + file + "' not found");
				return System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
			}
		}
	}
}
