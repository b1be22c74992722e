// Stand-in for WeGame's rail SDK (namespace rail): the factory, the utilities, events and results the game uses.
// No WeGame client runs here: calls answer kErrorNotInitialized and leave their result objects as they were given.
namespace rail
{
	public enum RailResult
	{
		kSuccess,
		kErrorNotInitialized
	}

	public enum RAILEventID
	{
		kRailEventAchievementPlayerAchievementReceived
	}

	public class EventBase
	{
		public RailResult result;
	}

	public enum EnumRailDirtyWordsType
	{
		kRailDirtyWordsTypeNone
	}

	public class RailDirtyWordsCheckResult
	{
		public EnumRailDirtyWordsType dirty_type;
	}

	public static class rail_api
	{
		static readonly IRailFactory factory = new IRailFactory();

		public static IRailFactory RailFactory()
		{
			return factory;
		}
	}

	public class IRailFactory
	{
		readonly IRailUtils utils = new IRailUtils();

		public IRailUtils RailUtils()
		{
			return utils;
		}
	}

	public class IRailUtils
	{
		// The platform's word filter: with no platform, nothing is checked and the result keeps kRailDirtyWordsTypeNone.
		public RailResult DirtyWordsFilter(string words, bool replace, RailDirtyWordsCheckResult result)
		{
			return RailResult.kErrorNotInitialized;
		}
	}
}
