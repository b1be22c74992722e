/*
 * Ties a bonfire's light, heat, fire effect and summer hot-free point to its drive state.
 * OnDriveEnd, and OnPutDown outside loading, apply SetLight(true), SetHeat(true) and TrunOffLight.
 * OnDirveBegin applies the opposite calls and turns the fire effect on.
 */
namespace XiaWorld
{
	public class BuildingHelperBonfire : BuildingHelperBase
	{
		public BuildingHelperBonfire()
		{
		}

		public override void OnPutDown()
		{
			if (WorldMgr.Instance.IsLoading)
			{
				return;
			}
			this.Building.SetLight(true, null);
			this.Building.SetHeat(true);
			if (this.Building.View != null)
			{
				this.Building.View.TrunOffLight();
			}
		}

		public override void OnPickUp()
		{
		}

		public override void OnDirveBegin()
		{
			this.Building.SetLight(false, null);
			this.Building.SetHeat(false);
			this.Building.View.TrunOnLight();
			this.Building.View.SendViewMessage("TurnFire", true);
			// The hot-free point is added only in summer, but OnDriveEnd removes it in any season.
			if (this.Building.world.Weather.GetSeason() == g_emSeason.Summer)
			{
				this.Building.map.AddHotFreePoint(this.Building.Key);
			}
		}

		public override void OnDriveEnd()
		{
			this.Building.SetLight(true, null);
			this.Building.SetHeat(true);
			this.Building.View.TrunOffLight();
			this.Building.View.SendViewMessage("TurnFire", false);
			this.Building.map.RemoveHotFreePoint(this.Building.Key);
		}
    }
}
