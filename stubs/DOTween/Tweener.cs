// Stand-in for DOTween's DG.Tweening.Tweener (a tweening library): a change of a value over a time, stepped on
// the frame loop by a hidden object until its time is up.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class Tweener
	{
		static readonly List<Tweener> running = new List<Tweener>();
		static GameObject runner;

		readonly float duration;
		readonly Action<float> apply;
		readonly Action end;
		float elapsed;

		internal Tweener(float duration, Action<float> apply, Action end)
		{
			this.duration = duration;
			this.apply = apply;
			this.end = end;
			if (runner == null)
			{
				runner = new GameObject("[DOTween]");
				runner.AddComponent<TweenRunner>();
				UnityEngine.Object.DontDestroyOnLoad(runner);
			}
			running.Add(this);
		}

		internal bool IsComplete { get; private set; }

		void Step(float dt)
		{
			elapsed += dt;
			if (elapsed < duration)
			{
				apply(elapsed / duration);
				return;
			}
			IsComplete = true;
			end();
		}

		internal class TweenRunner : MonoBehaviour
		{
			void Update()
			{
				foreach (Tweener tween in running.ToArray())
					tween.Step(Time.deltaTime);
				running.RemoveAll(t => t.IsComplete);
			}
		}
	}
}
