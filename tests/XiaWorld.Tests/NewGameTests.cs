/*
 * Starts a new game, checks it has a map and at least three active disciples, then runs until the
 * day count rises.
 */
using Xunit;

namespace XiaWorld.Tests
{
	public class NewGameTests
	{
		[Fact]
		public void NewGameMakesTheWorldWithItsDisciplesAndDaysPass()
		{
			Game.NewGame();
			Assert.NotNull(World.Instance.map);
			Assert.True(World.Instance.map.Things.GetPlayerActiveNpcs().Count >= 3);
			int day = World.Instance.DayCount;
			Assert.True(Game.RunUntil(() => World.Instance.DayCount > day, 3000));
			Assert.Empty(UnityEngine.Host.Exceptions);
		}
	}
}
