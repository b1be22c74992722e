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
			Run(KeysToFocus, ref first);
			if (GRoot._inst != null)
				GRoot._inst.StepWindows(ref first);
			if (first != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
		}

		/// <summary>Keys pressed this frame go to the focused input as onKeyDown.</summary>
		static void KeysToFocus()
		{
			DisplayObject focus = Stage.inst.focus;
			if (focus == null || focus.gOwner == null || !focus.gOwner.onStage || !Input.anyKeyDown)
				return;
			foreach (KeyCode k in System.Linq.Enumerable.Distinct((KeyCode[])System.Enum.GetValues(typeof(KeyCode))))
			{
				if (!Input.GetKeyDown(k))
					continue;
				InputEvent evt = new InputEvent();
				evt.keyCode = k;
				focus.gOwner.DispatchEvent("onKeyDown", null, focus.gOwner, evt);
			}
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
