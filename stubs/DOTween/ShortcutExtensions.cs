// Stand-in for DOTween's DG.Tweening.ShortcutExtensions (a tweening library): the tweens started from a component.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// Shakes the camera's position around where it stands, vibrato times over the duration, by up to strength
		// (fading to nothing when fadeOut), then puts it back.
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			Transform transform = target.transform;
			Vector3 origin = transform.localPosition;
			int shake = -1;
			return new Tweener(duration, t =>
			{
				int now = (int)(t * vibrato);
				if (now == shake)
					return;
				shake = now;
				float power = fadeOut ? strength * (1f - t) : strength;
				transform.localPosition = origin + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
			}, () => transform.localPosition = origin);
		}
	}
}
