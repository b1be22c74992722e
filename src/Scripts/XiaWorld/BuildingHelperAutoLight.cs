/*
 * Switches a working building's sprite to its work texture when sunlight at its cell drops below
 * 55, and back to the default texture at 55 or above. The on flag makes each swap happen only when
 * the state changes.
 */
using UnityEngine;

namespace XiaWorld
{
	public class BuildingHelperAutoLight : BuildingHelperBase
	{
		public BuildingHelperAutoLight()
		{
		}

		public override void OnStep(float dt)
		{
			// A missing building, world or view, or a building that isn't working, skips the
			// update and leaves the current sprite.
			if (this.Building == null)
			{
				return;
			}
			if (this.Building.BuildingState != g_emBuildingState.Working)
			{
				return;
			}
			if (World.Instance == null)
			{
				return;
			}
			if (this.Building.View == null)
			{
				return;
			}
			float sunLight = World.Instance.map.GetSunLight(this.Building.Key);
			if (sunLight < 55f)
			{
				if (!this.on)
				{
					this.Building.View.ChangeSpr(this.Building.def.Building.WorkTexPath, true);
					this.on = true;
				}
			}
			else if (this.on)
			{
				this.Building.View.ChangeSpr(this.Building.def.GetTexPath(-1), true);
				this.on = false;
			}
		}

		private bool on;
	}
}
