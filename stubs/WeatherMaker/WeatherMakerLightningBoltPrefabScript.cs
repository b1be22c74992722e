// Stand-in for Weather Maker's DigitalRuby.WeatherMaker.WeatherMakerLightningBoltPrefabScript: a lightning bolt
// drawn between two points (an end not given stays where the last bolt had it); nothing is drawn, the ends are kept.
using UnityEngine;

namespace DigitalRuby.WeatherMaker
{
	public class WeatherMakerLightningBoltPrefabScript : MonoBehaviour
	{
		// How jagged the bolt is, 0 to 1.
		public float ChaosFactor;

		public Vector3 LastStart { get; private set; }

		public Vector3 LastEnd { get; private set; }

		public void Trigger(Vector3? start, Vector3? end)
		{
			LastStart = start ?? LastStart;
			LastEnd = end ?? LastEnd;
		}
	}
}
