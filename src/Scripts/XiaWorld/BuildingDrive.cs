/*
 * Keeps a building running on fuel it consumes. Duration is a countdown of burn time, and Driving
 * says whether the building is on. Init must run first: it binds the building and picks bonfire
 * mode or trigger mode, and Step then runs the matching refuel loop with the elapsed time. Bonfire
 * mode burns one matching stuff item whenever needed. Trigger mode requests the full stuff count
 * plus every cost item and burns them only once all are in the bag. Both loops use m_bGetMat to
 * avoid duplicate requests, and they notify the helper and view through OnDriveBegin/OnDriveEnd
 * when Driving flips.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
	/// <summary>
	/// Opt-in serialization means only Duration, Driving, m_bGetMat and BMGetDataID are saved.
	/// Building and BonfireMode come from Init.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class BuildingDrive
	{
		public BuildingDrive()
		{
		}

		/// <summary>
		/// Not serialized and set only by Init. Every other method dereferences it, so Init must
		/// come first.
		/// </summary>
		public BuildingThing Building
		{
			get;
			private set;
		}

		/// <summary>
		/// Remaining burn time. Each step lowers it by dt, burning fuel raises it, and refueling is
		/// attempted once it is 20 or less.
		/// </summary>
		[JsonProperty]
		public float Duration
		{
			get;
			private set;
		}

		/// <summary>
		/// Changes only together with a call to OnDriveBegin or OnDriveEnd, so the helper and view
		/// stay in step with it.
		/// </summary>
		[JsonProperty]
		public bool Driving
		{
			get;
			private set;
		}

		public void Init(BuildingThing b)
		{
			this.Building = b;
			// Any configured cost item selects trigger mode; a null or empty list keeps bonfire
			// mode.
			if (this.Building.def.Building.Drive.CostItems != null && this.Building.def.Building.Drive.CostItems.Count > 0)
			{
				this.BonfireMode = false;
			}
		}

		/// <summary>
		/// True while a material request is open, so later steps don't file another one. It is
		/// cleared by the request's finish handler or, in trigger mode, after a successful burn.
		/// </summary>
		[JsonProperty]
		private bool m_bGetMat;

		/// <summary>
		/// ID of the open bonfire-mode request, 0 when there is none. AfterLoad uses it to hook the
		/// finish handler again.
		/// </summary>
		[JsonProperty]
		private int BMGetDataID;

		/// <summary>
		/// Not saved, so Init has to run again after loading before Step is called.
		/// </summary>
		private bool BonfireMode = true;

		/// <summary>
		/// Replays the begin or end notification so the helper and view match the loaded Driving
		/// state. It also hooks the finish callback again for a pending bonfire request so both
		/// flags clear when that request completes.
		/// </summary>
		public void AfterLoad()
		{
			if (this.Driving)
			{
				this.OnDriveBegin();
			}
			else
			{
				this.OnDriveEnd();
			}
			if (this.BMGetDataID > 0)
			{
				// Expects the bag to still hold a request with this ID.
				ThingsBag.GetingData getGetingData = this.Building.Bag.GetGetingData(this.BMGetDataID);
				getGetingData.cmd.EventOnFinished += delegate(bool del)
				{
					this.BMGetDataID = 0;
					this.m_bGetMat = false;
				};
			}
		}

		/// <summary>
		/// Resets to an idle, unfueled state after the building moves. Open Drive requests are
		/// dropped and Duration is zeroed; OnDriveEnd is not called here.
		/// </summary>
		public void UpdateAfterMove()
		{
			this.m_bGetMat = false;
			this.Building.Bag.RemoveBeg(ThingsBag.emBegType.Drive, 0);
			this.Driving = false;
			this.Duration = 0f;
			this.BMGetDataID = 0;
		}

		/// <summary>
		/// Bonfire mode: the timer counts down and, inside the refuel window, one matching stuff
		/// item is burned at a time. When none is on hand, a haul request is filed instead.
		/// </summary>
		private void BonfireModeStep(float dt)
		{
			BuildingDriveData drive = this.Building.def.Building.Drive;
			// When DriveJustProdece is positive, the timer runs only while the building has
			// workers, so fuel lasts while it sits idle.
			if (this.Duration > 0f && (drive.DriveJustProdece <= 0 || this.Building.WorkerCount > 0))
			{
				this.Duration -= dt;
			}
			if (this.Duration <= 20f)
			{
				// A produce-only building with an empty produce list doesn't refuel; it only shuts
				// down once the timer is spent. The early return skips the rest of the step.
				if (drive.DriveJustProdece > 0 && this.Building.ProduceMachine != null && this.Building.ProduceMachine.m_lisProduceList.Count == 0)
				{
					if (this.Duration <= 0f && this.Driving)
					{
						this.Driving = false;
						this.OnDriveEnd();
						if (this.Building.ProduceMachine != null)
						{
							this.Building.ProduceMachine.InterruptCurJob();
						}
					}
					return;
				}
				List<g_emItemLable> stuffs = null;
				// Gathers the acceptable fuel labels. The list stays null when StuffCategories is
				// empty, which skips the bag search.
				foreach (StuffData data in drive.StuffCategories)
				{
					if (stuffs == null)
					{
						stuffs = new List<g_emItemLable>();
					}
					stuffs.Add(data.name);
				}
				List<ThingsBag.ItemPackage> items = null;
				bool fueled = false;
				if (stuffs != null)
				{
					// Asks for a count of 1 of an item with a matching label, filtered on _Rate
					// between RateMin and RateMax. The result is null when nothing matches.
					items = this.Building.Bag.FindItemsByLables(stuffs, 1, null, "_Rate", drive.RateMin, drive.RateMax, 0, -9999, null);
					if (items != null)
					{
						// Burn time scales with the first item's FuelMultiplier. For example,
						// drive.Duration 2 and a multiplier of 1.5 add 2 × 600 × 1.5 = 1800.
						this.Duration += drive.Duration * 600f * items[0].Item.Get<ItemThing>().def.Item.FuelMultiplier;
						for (int i = 0; i < items.Count; i++)
						{
							items[i].Item.Get<ItemThing>().SubCount(items[i].Count);
						}
						if (!this.Driving)
						{
							this.Driving = true;
							this.OnDriveBegin();
						}
						fueled = true;
					}
				}
				// With no fuel burned and no request open, asks for CostStuffCount matching items
				// and records the request ID in BMGetDataID.
				if (!fueled && !this.m_bGetMat)
				{
					this.m_bGetMat = true;
					ThingsBag.GetingData getingData = this.Building.Bag.AddBegItemByLables(stuffs, drive.CostStuffCount, ThingsBag.emBegType.Drive, null, "_Rate", drive.RateMin, drive.RateMax, g_emBehaviourWorkKind.None);
					getingData.TaskID = -9999;
					this.BMGetDataID = getingData.ID;
					// The handler clears both fields so a later step can file a new request.
					getingData.cmd.EventOnFinished += delegate(bool del)
					{
						this.BMGetDataID = 0;
						this.m_bGetMat = false;
					};
				}
			}
			// Shuts down once the timer is spent and interrupts any running production job.
			if (this.Duration <= 0f && this.Driving)
			{
				this.Driving = false;
				this.OnDriveEnd();
				if (this.Building.ProduceMachine != null)
				{
					this.Building.ProduceMachine.InterruptCurJob();
				}
			}
		}

		/// <summary>
		/// Trigger mode has two phases keyed on m_bGetMat. In the refuel window, the first step
		/// files requests for CostStuffCount stuff and for every cost item. Later steps check the
		/// bag until everything is present and then burn it all at once.
		/// </summary>
		private void TirggerModeStep(float dt)
		{
			if (this.Duration > 0f)
			{
				this.Duration -= dt;
			}
			if (this.Duration <= 20f)
			{
				BuildingDriveData drive = this.Building.def.Building.Drive;
				List<g_emItemLable> stuffs = null;
				foreach (StuffData data in drive.StuffCategories)
				{
					if (stuffs == null)
					{
						stuffs = new List<g_emItemLable>();
					}
					stuffs.Add(data.name);
				}
				// Phase one files its requests without keeping an ID, so here m_bGetMat is cleared
				// only after a successful burn.
				if (!this.m_bGetMat)
				{
					if (stuffs != null)
					{
						ThingsBag.GetingData getingData = this.Building.Bag.AddBegItemByLables(stuffs, drive.CostStuffCount, ThingsBag.emBegType.Drive, null, "_Rate", drive.RateMin, drive.RateMax, g_emBehaviourWorkKind.None);
						getingData.TaskID = -9999;
					}
					if (drive.CostItems != null)
					{
						for (int i = 0; i < drive.CostItems.Count; i++)
						{
							ItemCostData data2 = drive.CostItems[i];
							ThingsBag.GetingData getingData2 = this.Building.Bag.AddBegItem(data2.name, data2.count, ThingsBag.emBegType.Drive, data2.tag, data2.minlevel, data2.maxlevel, g_emBehaviourWorkKind.None);
							getingData2.TaskID = -9999;
						}
					}
					this.m_bGetMat = true;
				}
				else
				{
					List<ThingsBag.ItemPackage> items = null;
					bool missing = false;
					if (stuffs != null)
					{
						// Needs the full CostStuffCount of matching stuff, not just one item.
						items = this.Building.Bag.FindItemsByLables(stuffs, drive.CostStuffCount, null, "_Rate", drive.RateMin, drive.RateMax, 0, -9999, null);
						if (items == null)
						{
							missing = true;
						}
					}
					if (!missing && drive.CostItems != null)
					{
						for (int j = 0; j < drive.CostItems.Count; j++)
						{
							ItemCostData cost = drive.CostItems[j];
							int num;
							// A positive num is treated as a shortfall, so a missing or incomplete
							// cost item stops the check for this step.
							List<ItemThing> list = this.Building.Bag.FindItem(cost.name, cost.count, out num, false, null, 0, 9999, -9999);
							if (list == null || num > 0)
							{
								missing = true;
								break;
							}
							if (items == null)
							{
								items = new List<ThingsBag.ItemPackage>();
							}
							for (int k = 0; k < list.Count; k++)
							{
								items.Add(new ThingsBag.ItemPackage
								{
									Item = ExParam.Create(list[k]),
									Count = cost.count
								});
							}
						}
					}
					if (!missing && items != null)
					{
						// Burn time covers the whole batch and uses the first package's
						// multiplier. For example, CostStuffCount 3, Duration 2 and a multiplier
						// of 1 give 3 × 2 × 600 × 1 = 3600.
						this.Duration += (float)drive.CostStuffCount * drive.Duration * 600f * items[0].Item.Get<ItemThing>().def.Item.FuelMultiplier;
						for (int l = 0; l < items.Count; l++)
						{
							items[l].Item.Get<ItemThing>().SubCount(items[l].Count);
						}
						// Clearing the flag lets the next refuel window file new requests.
						this.m_bGetMat = false;
						if (!this.Driving)
						{
							this.Driving = true;
							this.OnDriveBegin();
						}
					}
				}
			}
			// Unlike bonfire mode, shutting down here interrupts no production job.
			if (this.Duration <= 0f && this.Driving)
			{
				this.Driving = false;
				this.OnDriveEnd();
			}
		}

		/// <summary>
		/// The helper and the view are each optional, and a null one is skipped.
		/// </summary>
		private void OnDriveBegin()
		{
			if (this.Building.Helper != null)
			{
				this.Building.Helper.OnDirveBegin();
			}
			if (this.Building.View != null)
			{
				this.Building.View.OnDriveBegin();
			}
		}

		private void OnDriveEnd()
		{
			if (this.Building.Helper != null)
			{
				this.Building.Helper.OnDriveEnd();
			}
			if (this.Building.View != null)
			{
				this.Building.View.OnDriveEnd();
			}
		}

		/// <summary>
		/// Called each tick with the elapsed time, and dispatches on the mode set by Init.
		/// </summary>
		public void Step(float dt)
		{
			if (this.BonfireMode)
			{
				this.BonfireModeStep(dt);
				return;
			}
			this.TirggerModeStep(dt);
		}
    }
}
