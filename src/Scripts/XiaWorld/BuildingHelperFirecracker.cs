/*
 * Runs a firecracker. TurnOn lights it for keept seconds (default 120), adds it to the map's
 * firecracker count and marks a hot-free point; TurnOff undoes all of that. While it runs,
 * OnRender counts ft down from 0.4. When ft expires and more than one firecracker building exists,
 * it lights idle firecrackers found near it, so lighting spreads through a group. Runing and ft
 * are saved, and OnAfterLoad replays the matching switch to restore light and visuals.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	public class BuildingHelperFirecracker : BuildingHelperBase
	{
		public BuildingHelperFirecracker()
		{
		}

		/// <summary>
		/// Runing is stored as nP1 (1 or 0) and ft as fP1. keept is not saved, so a loaded
		/// firecracker that was running starts a fresh 120-second burn.
		/// </summary>
		public override void OnGetSaveData(SL_Building data)
		{
			data.nP1 = ((!this.Runing) ? 0 : 1);
			data.fP1 = this.ft;
			base.OnGetSaveData(data);
		}

		public override void OnLoadSaveData(SL_Building data)
		{
			this.Runing = (data.nP1 == 1);
			this.ft = data.fP1;
			base.OnLoadSaveData(data);
		}

		public override void OnStep(float dt)
		{
			if (!this.Runing)
			{
				return;
			}
			// Only a positive keept counts down; reaching 0 or below turns the firecracker off and
			// skips the base step.
			if (this.keept > 0f)
			{
				this.keept -= dt;
				if (this.keept <= 0f)
				{
					this.TurnOff(false);
					return;
				}
			}
			base.OnStep(dt);
		}

		public override void OnRender(float dt)
		{
			if (!this.Runing)
			{
				return;
			}
			// The fuse stops counting while MainManager is not running.
			if (!MainManager.Instance.Runing)
			{
				return;
			}
			if (this.ft > 0f)
			{
				this.ft -= dt;
				if (this.ft <= 0f)
				{
					// The nearby search runs only when the warehouse counts more than one
					// Firecracker building.
					if (World.Instance.Warehouse.GetBuildingCount("Firecracker") > 1)
					{
						List<BuildingThing> buildings = World.Instance.map.Things.FindBuildingsNearly(3, this.Building.Key, delegate(BuildingThing building)
						{
							BuildingHelperFirecracker buildingHelperFirecracker = building.Helper as BuildingHelperFirecracker;
							return buildingHelperFirecracker != null && !buildingHelperFirecracker.Runing;
						}, "Firecracker");
						if (buildings != null)
						{
							foreach (BuildingThing item in buildings)
							{
								BuildingHelperFirecracker buildingHelperFirecracker2 = item.Helper as BuildingHelperFirecracker;
								buildingHelperFirecracker2.TurnOn(false);
							}
						}
					}
					// Setting ft to 0 makes the spread happen once per lighting. A later TurnOn
					// sees 0 and sets the fuse again.
					this.ft = 0f;
				}
			}
			base.OnRender(dt);
		}

		/// <summary>
		/// OnLoadSaveData restored Runing, so it is flipped here to get past the guard in TurnOn or
		/// TurnOff. A saved running firecracker is relit normally and added to the map counters. An
		/// idle one goes through TurnOff(true), which sets the visuals without subtracting counts
		/// it never added.
		/// </summary>
		public override void OnAfterLoad(SL_Building data)
		{
			base.OnAfterLoad(data);
			if (this.Runing)
			{
				this.Runing = false;
				this.TurnOn(false);
				return;
			}
			this.Runing = true;
			this.TurnOff(true);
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

		public override void OnInit()
		{
			this.Building.SetLight(true, null);
			this.Building.SetHeat(true);
			if (this.Building.View != null)
			{
				this.Building.View.TrunOffLight();
			}
		}

		public override void OnPickUp()
		{
			this.TurnOff(false);
		}

		public void TurnOn(bool init = false)
		{
			if (this.Runing)
			{
				return;
			}
			World.Instance.map.AddFirecrackerCount(1);
			World.Instance.map.AddHotFreePoint(this.Building.Key);
			// A loaded ft keeps its remaining fuse; only 0 gets the default 0.4 seconds.
			if (this.ft == 0f)
			{
				this.ft = 0.4f;
			}
			if (this.keept == 0f)
			{
				this.keept = 120f;
			}
			this.Runing = true;
			this.Building.SetLight(false, null);
			this.Building.SetHeat(false);
			this.Building.View.TrunOnLight();
			this.Building.View.SendViewMessage("TurnFire", true);
		}

		public void TurnOff(bool init = false)
		{
			if (!this.Runing)
			{
				return;
			}
			// init skips undoing the map count and hot-free point; OnAfterLoad uses it for a
			// firecracker that never added them.
			if (!init)
			{
				World.Instance.map.AddFirecrackerCount(-1);
				World.Instance.map.RemoveHotFreePoint(this.Building.Key);
			}
			this.ft = 0f;
			this.keept = 0f;
			this.Runing = false;
			this.Building.SetLight(true, null);
			this.Building.SetHeat(true);
			this.Building.View.TrunOffLight();
			this.Building.View.SendViewMessage("TurnFire", false);
		}

		public bool Runing;

		private float ft;

		private float cd;

		private float keept;
    }
}
