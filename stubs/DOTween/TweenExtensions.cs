// Stand-in for DOTween's DG.Tweening.TweenExtensions (a tweening library): what is asked of a running tween.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		// For a coroutine to yield: it goes on when the tween has completed.
		public static YieldInstruction WaitForCompletion(this Tweener t)
		{
			return new WaitUntil(() => t.IsComplete);
		}
	}
}
