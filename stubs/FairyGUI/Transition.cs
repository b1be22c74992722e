// Stand-in for FairyGUI (a UI library no registry serves): Transition, a component's named animation (nothing is drawn).
namespace FairyGUI
{
	public delegate void PlayCompleteCallback();

	/// <summary>A named animation of a component: Play runs it for its duration (frames driven by the host), then calls back.</summary>
	public class Transition
	{
		public string name;
		public GComponent owner { get; internal set; }
		/// <summary>Length of one run in seconds, from the view.</summary>
		public float duration;
		bool _playing;
		int _times;
		float _elapsed;
		PlayCompleteCallback _onComplete;

		public Transition(GComponent owner)
		{
			this.owner = owner;
		}

		public bool playing { get { return _playing; } }

		public void Play() { Play(1, 0, null); }
		public void Play(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }

		/// <summary>Plays times runs (-1 for ever) after delay seconds, then calls onComplete.</summary>
		public void Play(int times, float delay, PlayCompleteCallback onComplete)
		{
			Stop(true, true);
			_times = times == 0 ? 1 : times;
			_elapsed = -delay;
			_onComplete = onComplete;
			_playing = true;
			if (_times > 0 && delay <= 0 && duration <= 0)
			{
				Complete(true);
				return;
			}
			UIUpdater.Add(this);
		}

		public void Stop() { Stop(true, false); }

		/// <summary>Stops; the callback is called only when processCallback is true.</summary>
		public void Stop(bool setToComplete, bool processCallback)
		{
			// setToComplete is ignored, since this stub keeps no item values; FairyGUI moves the
			// items to their end state.
			if (!_playing)
				return;
			Complete(processCallback);
		}

		void Complete(bool processCallback)
		{
			_playing = false;
			UIUpdater.Remove(this);
			PlayCompleteCallback cb = _onComplete;
			_onComplete = null;
			if (processCallback && cb != null)
				cb();
		}

		internal void Step(float dt)
		{
			if (!_playing)
				return;
			_elapsed += dt;
			if (_elapsed < duration)
				return;
			if (_times > 0)
				_times--;
			if (_times == 0)
				Complete(true);
			else
				_elapsed -= duration > 0 ? duration : _elapsed;
		}
	}
}
