// Stand-in for Weather Maker's DigitalRuby.WeatherMaker thunder and lightning script: keeps whether lightning
// strikes and the range of seconds between strikes; there is no sound device, so a strike's sound plays nowhere.
namespace DigitalRuby.WeatherMaker
{
	public class WeatherMakerThunderAndLightningScript
	{
		public bool EnableLightning;

		public RangeOfFloats LightningIntervalTimeRange;

		public void PlayStrikeSound(bool intense, float volume)
		{
		}
	}

	public struct RangeOfFloats
	{
		public float Minimum;
		public float Maximum;
	}
}
