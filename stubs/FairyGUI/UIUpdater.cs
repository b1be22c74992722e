// Stand-in for FairyGUI (a UI library no registry serves): the per-frame step of windows, transitions and tweens.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
	/// <summary>Steps, once a frame (Host.OnFrame), the shown windows' OnUpdate, playing transitions and running tweens.</summary>
	internal static class UIUpdater
	{
		static bool _hooked;
		static readonly List<Transition> _transitions = new List<Transition>();

		internal static void Hook()
		{
			if (_hooked)
				return;
			_hooked = true;
			Host.OnFrame += Step;
		}

		internal static void Add(Transition t)
		{
			Hook();
			if (!_transitions.Contains(t))
				_transitions.Add(t);
		}

		internal static void Remove(Transition t)
		{
			_transitions.Remove(t);
		}

		/// <summary>One frame; an exception from one callback does not stop the others and is thrown on (to the host) at the end.</summary>
		static void Step()
		{
			float dt = Time.deltaTime;
			System.Exception first = null;
			foreach (Transition t in _transitions.ToArray())
				Run(() => t.Step(dt), ref first);
			foreach (GTweener t in GTweener.active.ToArray())
				Run(() => t.Step(dt), ref first);
			if (GRoot._inst != null)
				GRoot._inst.StepWindows(ref first);
			if (first != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
		}

		internal static void Run(System.Action step, ref System.Exception first)
		{
			try
			{
				step();
			}
			catch (System.Exception e)
			{
				if (first == null)
					first = e;
				else
					Debug.LogException(e);
			}
		}
	}
}
