/*
 * Wraps a value as a type tag plus a Json-saved payload. Ints, floats, bools and strings are
 * stored as they are, things and commands by ID, and anything else as a Json string. Get turns the
 * payload back, resolving IDs through ThingMgr and CommandMgr and caching the found object in rv,
 * which Set clears.
 */
using System;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ExParam
	{
		public enum ParamType
		{
			NULL,
			INT,
			FLOAT,
			STRING,
			BOOL,
			THING,
			VALUELIST,
			COMMAND,
			Other
		}

		[JsonProperty] private ParamType t;

		[JsonProperty] private object v;

		private object rv;

		/// <summary>
		/// Compares the tag and the payload, so two params naming the same thing ID are equal. A
		/// null rhs matches a null lhs or a NULL-tagged one.
		/// </summary>
		public static bool operator ==(ExParam lhs, ExParam rhs)
		{
			if (object.Equals(rhs, null))
			{
				if (object.Equals(lhs, null) || lhs.t == ParamType.NULL)
					return true;
				return false;
			}

			return lhs.t == rhs.t && object.Equals(lhs.v, rhs.v);
		}

		public static bool operator !=(ExParam lhs, ExParam rhs)
		{
			return !(lhs == rhs);
		}

		public static ExParam Create(object vvv)
		{
			return new ExParam().Set(vvv);
		}

		public ExParam Set(object vvv)
		{
			rv = null;
			if (vvv == null)
			{
				t = ParamType.NULL;
				v = null;
				return this;
			}

			var type = vvv.GetType();
			if (type == typeof(int)) t = ParamType.INT;
			else if (type == typeof(float)) t = ParamType.FLOAT;
			else if (type == typeof(bool)) t = ParamType.BOOL;
			else if (type == typeof(string)) t = ParamType.STRING;
			else if (vvv is Thing)
			{
				t = ParamType.THING;
				v = (vvv as Thing).ID;
				return this;
			}
			else if (vvv is Command)
			{
				t = ParamType.COMMAND;
				v = (vvv as Command).ID;
				return this;
			}
			else
			{
				t = ParamType.Other;
				v = JsonConvert.SerializeObject(vvv);
				return this;
			}

			v = vvv;
			return this;
		}

		public ParamType GetT()
		{
			return t;
		}

		/// <summary>
		/// A failed cast is logged and yields default(T).
		/// </summary>
		public T Get<T>()
		{
			try
			{
				return (T)Get();
			}
			catch (Exception e)
			{
				KLog.Err(e.ToString());
				return default(T);
			}
		}

		/// <summary>
		/// For the Other tag: parses the stored Json string back into T.
		/// </summary>
		public T GetOtherValue<T>()
		{
			return JsonConvert.DeserializeObject<T>(v.ToString());
		}

		public object Get()
		{
			if (rv != null) return rv;
			switch (t)
			{
				case ParamType.NULL:
					return null;
				case ParamType.FLOAT:
					// Convert is used because a Json-loaded object payload comes back as double or
					// long, not float or int.
					return (float)Convert.ToDouble(v);
				case ParamType.INT:
					return Convert.ToInt32(v);
				case ParamType.THING:
					rv = ThingMgr.Instance.FindThingByID(Convert.ToInt32(v));
					return rv;
				case ParamType.COMMAND:
					rv = CommandMgr.Instance.FindCommandByID(Convert.ToInt32(v));
					return rv;
				// Other payloads must be read with GetOtherValue.
				case ParamType.Other:
					GException.G_Assert(false, "Other! use GetOtherValue!");
					break;
			}

			return v;
		}
	}
}
