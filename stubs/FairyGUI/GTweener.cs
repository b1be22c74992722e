// Stand-in for FairyGUI (a UI library no registry serves): GTweener, a running value tween stepped each frame.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
	public delegate void GTweenCallback();
	public delegate void GTweenCallback1(GTweener tweener);

	/// <summary>Moves a value from start to end over duration seconds, applying it to its target each frame, then calls OnComplete.</summary>
	public class GTweener
	{
		object _target;
		float _duration;
		float _elapsed;
		float _start, _end;
		Action<GObject, float> _apply;
		GTweenCallback _onComplete;
		GTweenCallback1 _onComplete1;
		bool _killed;
		bool _completed;

		internal static readonly List<GTweener> active = new List<GTweener>();

		internal static GTweener Start(GObject target, float duration, float start, float end, Action<GObject, float> apply)
		{
			GTweener t = new GTweener();
			t._target = target;
			t._duration = duration;
			t._start = start;
			t._end = end;
			t._apply = apply;
			active.Add(t);
			UIUpdater.Hook();
			return t;
		}

		public object target { get { return _target; } }
		public bool completed { get { return _completed; } }
		public float value { get { return _duration <= 0 ? _end : _start + (_end - _start) * Math.Min(1f, _elapsed / _duration); } }

		public GTweener OnComplete(GTweenCallback callback) { _onComplete = callback; return this; }
		public GTweener OnComplete(GTweenCallback1 callback) { _onComplete1 = callback; return this; }

		/// <summary>Stops the tween; with complete it first jumps to the end and calls OnComplete.</summary>
		public void Kill(bool complete = false)
		{
			if (_killed)
				return;
			if (complete)
			{
				_elapsed = _duration;
				Finish();
			}
			_killed = true;
			active.Remove(this);
		}

		internal static void KillTweens(object target)
		{
			foreach (GTweener t in active.ToArray())
				if (t._target == target)
					t.Kill();
		}

		internal void Step(float dt)
		{
			if (_killed)
				return;
			_elapsed += dt;
			if (_elapsed >= _duration)
			{
				_elapsed = _duration;
				_killed = true;
				active.Remove(this);
				Finish();
			}
			else if (_apply != null)
				_apply((GObject)_target, value);
		}

		void Finish()
		{
			if (_apply != null)
				_apply((GObject)_target, _end);
			_completed = true;
			if (_onComplete != null)
				_onComplete();
			if (_onComplete1 != null)
				_onComplete1(this);
		}
	}
}
