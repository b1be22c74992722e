// Stand-in for Weather Maker's DigitalRuby.WeatherMaker.WeatherMakerPrecipitationType: what falls from the sky.
namespace DigitalRuby.WeatherMaker
{
	public enum WeatherMakerPrecipitationType
	{
		None,
		Rain,
		Snow,
		Hail,
		SandMist
	}
}
