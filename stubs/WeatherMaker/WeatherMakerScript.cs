// Stand-in for Weather Maker's DigitalRuby.WeatherMaker.WeatherMakerScript (a weather effects asset): keeps the
// precipitation set on it and its lightning; nothing is drawn.
using UnityEngine;

namespace DigitalRuby.WeatherMaker
{
	public class WeatherMakerScript : MonoBehaviour
	{
		public WeatherMakerPrecipitationType Precipitation;

		// 0 (none) to 1 (heaviest).
		public float PrecipitationIntensity;

		public WeatherMakerThunderAndLightningScript LightningScript { get; } = new WeatherMakerThunderAndLightningScript();
	}
}
