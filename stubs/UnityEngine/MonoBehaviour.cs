// Stand-in for Unity's UnityEngine.MonoBehaviour (the engine is not rebuilt): its Awake, Start, Update, LateUpdate,
// OnGUI and OnDestroy are found by reflection and called by the frame loop in Host; coroutines run there too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awakened;
		internal bool started;
		internal MethodInfo updateMethod;
		internal MethodInfo lateUpdateMethod;
		internal MethodInfo onGUIMethod;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			Host.StartCoroutine(co);
			return co;
		}

		// The parameterless method of that name declared on this class or a base class below MonoBehaviour, private or public.
		internal MethodInfo FindMessage(string message)
		{
			for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
					return m;
			}
			return null;
		}

		internal void SendMessageNow(string message)
		{
			MethodInfo m = FindMessage(message);
			if (m != null)
				Host.Call(this, m);
		}
	}

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSecondsRealtime(float time)
		{
			seconds = time;
		}
	}

	public sealed class WaitUntil : YieldInstruction
	{
		internal readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// Resources.LoadAsync, WWW and the like: a coroutine yielding one waits until isDone.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
