/*
 * Door helper. Entering npcs swap the sprite to the opposite orientation's art and call
 * SetLightObstacle and SetMissileObstacle with true; leaving restores the sprite and sets both to
 * false. On placement, the door links both ways to same-direction doors beside it along its row.
 * GetHeadDoor, MakeHead and SetHead then pick one door of the chain and share it as HeadDoor.
 * Outside loading, placement orients the door by counting room-forming neighbors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class BuildingHelperDoor : BuildingHelperBase
	{
		public BuildingHelperDoor()
		{
		}

		/// <summary>
		/// Only a working, closed door reacts. olddir records the orientation so OnNpcLeave can
		/// restore the matching sprite.
		/// </summary>
		public override void OnNpcEnter(Npc npc)
		{
			if (this.Building.BuildingState != g_emBuildingState.Working)
			{
				return;
			}
			if (this.isopen)
			{
				return;
			}
			this.olddir = this.Building.Dir;
			// A Right door opens to the base texture, or to the festival door texture when the
			// roof def has SpringFlag. Any other door opens to the _Right variant of its base
			// sprite.
			if (this.Building.Dir == g_emThingDir.Right)
			{
				ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, this.Building.RoofDef);
				if (def != null && def.Building.SpringFlag > 0)
				{
					this.Building.View.ChangeSpr(ThingMgr.Instance.GetDef(g_emThingType.Building, "Door_SpringFestival").TexPath, true);
				}
				else
				{
					this.Building.View.ChangeSpr(this.Building.def.TexPath, true);
				}
			}
			else
			{
				this.Building.View.ChangeSpr(this.Building.View.GetBaseSprPath(this.Building.def.TexPath, null) + "_Right", false);
			}
			this.Building.SetLightObstacle(true);
			this.Building.SetMissileObstacle(true);
			this.isopen = true;
		}

		/// <summary>
		/// Links are symmetric, and the Contains check stops the mutual AddLink calls from
		/// recursing forever.
		/// </summary>
		private void AddLink(BuildingHelperDoor door)
		{
			if (!this.links.Contains(door))
			{
				this.links.Add(door);
				door.AddLink(this);
			}
		}

		/// <summary>
		/// Mirrors AddLink; the Contains check ends the mutual recursion.
		/// </summary>
		private void RemoveLink(BuildingHelperDoor door)
		{
			if (this.links.Contains(door))
			{
				this.links.Remove(door);
				door.RemoveLink(this);
			}
		}

		/// <summary>
		/// During loading, a working door is marked open and then closed through OnNpcLeave, so the
		/// sprite and obstacle flags match the saved orientation without rotating it. Outside
		/// loading, UpdateDoorRot picks the orientation.
		/// </summary>
		public override void OnPutDown()
		{
			base.OnPutDown();
			if (WorldMgr.Instance.IsLoading)
			{
				ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, this.Building.RoofDef);
				if (def != null && def.Building.SpringFlag > 0)
				{
					this.Building.View.ChangeSpr(ThingMgr.Instance.GetDef(g_emThingType.Building, "Door_SpringFestival").TexPath, true);
				}
				else
				{
					this.Building.View.ChangeSpr(this.Building.def.TexPath, true);
				}
				this.olddir = this.Building.Dir;
				this.isopen = true;
				this.OnNpcLeave(null);
			}
			else
			{
				this.UpdateDoorRot();
			}
			// A Down door links to doors on its left and right, and a Right door to doors above
			// and below it, but only to doors facing the same way.
			g_emGridDir[] array = (this.Building.Dir == g_emThingDir.Down) ? BuildingHelperDoor.DownDirs : BuildingHelperDoor.RightDirs;
			foreach (g_emGridDir dir in array)
			{
				// Only positive grid indices are looked up.
				int grid = GridMgr.Inst.GetGrid(this.Building.Key, dir, false);
				if (grid > 0)
				{
					BuildingThing buildingThing = this.Building.map.Things.GetThingAtGrid(grid, g_emThingType.Building) as BuildingThing;
					if (buildingThing != null && buildingThing.def.Building.IsDoor > 0 && buildingThing.Dir == this.Building.Dir)
					{
						this.AddLink(buildingThing.Helper as BuildingHelperDoor);
					}
				}
			}
		}

		/// <summary>
		/// Counts room-forming buildings and plants above and below (num) against those left and
		/// right (num2); a building and a plant on one cell count twice. For example, walls above
		/// and below with nothing beside give 2 &gt; 0, so the door turns Right. Ties turn it Down.
		/// </summary>
		private void UpdateDoorRot()
		{
			int num = 0;
			int num2 = 0;
			int grid = GridMgr.Inst.GetGrid(this.Building.Key, g_emGridDir.Up, false);
			int grid2 = GridMgr.Inst.GetGrid(this.Building.Key, g_emGridDir.Down, false);
			int grid3 = GridMgr.Inst.GetGrid(this.Building.Key, g_emGridDir.Left, false);
			int grid4 = GridMgr.Inst.GetGrid(this.Building.Key, g_emGridDir.Right, false);
			Thing thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid, g_emThingType.Building);
			if (thingAtGrid != null && thingAtGrid.def.Building.CanMakeRoom > 0)
			{
				num++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid, g_emThingType.Plant);
			if (thingAtGrid != null && thingAtGrid.def.Plant.CanMakeRoom > 0)
			{
				num++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid2, g_emThingType.Building);
			if (thingAtGrid != null && thingAtGrid.def.Building.CanMakeRoom > 0)
			{
				num++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid2, g_emThingType.Plant);
			if (thingAtGrid != null && thingAtGrid.def.Plant.CanMakeRoom > 0)
			{
				num++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid3, g_emThingType.Building);
			if (thingAtGrid != null && thingAtGrid.def.Building.CanMakeRoom > 0)
			{
				num2++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid3, g_emThingType.Plant);
			if (thingAtGrid != null && thingAtGrid.def.Plant.CanMakeRoom > 0)
			{
				num2++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid4, g_emThingType.Building);
			if (thingAtGrid != null && thingAtGrid.def.Building.CanMakeRoom > 0)
			{
				num2++;
			}
			thingAtGrid = this.Building.map.Things.GetThingAtGrid(grid4, g_emThingType.Plant);
			if (thingAtGrid != null && thingAtGrid.def.Plant.CanMakeRoom > 0)
			{
				num2++;
			}
			if (num > num2)
			{
				this.Building.Rot(g_emThingDir.Right);
				return;
			}
			this.Building.Rot(g_emThingDir.Down);
		}

		/// <summary>
		/// Unlinks from the same neighbors OnPutDown linked, found from the current Dir.
		/// </summary>
		public override void OnPickUp()
		{
			base.OnPickUp();
			g_emGridDir[] array = (this.Building.Dir == g_emThingDir.Down) ? BuildingHelperDoor.DownDirs : BuildingHelperDoor.RightDirs;
			foreach (g_emGridDir dir in array)
			{
				int grid = GridMgr.Inst.GetGrid(this.Building.Key, dir, false);
				if (grid > 0)
				{
					BuildingThing buildingThing = this.Building.map.Things.GetThingAtGrid(grid, g_emThingType.Building) as BuildingThing;
					if (buildingThing != null && buildingThing.def.Building.IsDoor > 0 && buildingThing.Dir == this.Building.Dir)
					{
						this.RemoveLink(buildingThing.Helper as BuildingHelperDoor);
					}
				}
			}
		}

		/// <summary>
		/// SetHead stops at any door that already has a head, so every door in a chain needs
		/// clearing before MakeHead can choose a new one.
		/// </summary>
		public void ClearHead()
		{
			this.HeadDoor = null;
		}

		public void MakeHead()
		{
			if (this.HeadDoor != null)
			{
				return;
			}
			Thing headDoor = this.GetHeadDoor();
			this.SetHead(headDoor);
		}

		/// <summary>
		/// Spreads the head through the chain recursively. The check on entry keeps it from
		/// bouncing between linked doors.
		/// </summary>
		public void SetHead(Thing t)
		{
			if (this.HeadDoor != null)
			{
				return;
			}
			this.HeadDoor = t;
			this.IsHead = (t == this.Building);
			foreach (BuildingHelperDoor doorHelper in this.links)
			{
				doorHelper.SetHead(t);
			}
		}

		/// <summary>
		/// A door with one link or none returns itself. Otherwise it walks to the first unvisited
		/// link until the current door has at most one link, then returns that door's first link.
		/// For a chain A-B-C where B's links are [A, C], starting at B visits A, whose links are
		/// [B], so the result is B. A walk that finds no unvisited door returns this door.
		/// </summary>
		public Thing GetHeadDoor()
		{
			if (this.links.Count <= 1)
			{
				return this.Building;
			}
			List<BuildingHelperDoor> list = this.links;
			List<BuildingHelperDoor> doors = new List<BuildingHelperDoor>();
			doors.Add(this);
			while (list != null && list.Count > 1)
			{
				BuildingHelperDoor buildingHelperDoor = list.Find((BuildingHelperDoor door) => !doors.Contains(door));
				if (buildingHelperDoor != null)
				{
					doors.Add(buildingHelperDoor);
					list = buildingHelperDoor.links;
				}
				else
				{
					list = null;
				}
			}
			if (list == null)
			{
				return this.Building;
			}
			return list[0].Building;
		}

		/// <summary>
		/// Restores the sprite for olddir, the orientation recorded on open, and clears both
		/// obstacle flags. Nothing happens when the door is already closed or not working.
		/// </summary>
		public override void OnNpcLeave(Npc npc)
		{
			if (this.Building.BuildingState != g_emBuildingState.Working)
			{
				return;
			}
			if (!this.isopen)
			{
				return;
			}
			if (this.olddir == g_emThingDir.Right)
			{
				this.Building.View.ChangeSpr(this.Building.View.GetBaseSprPath(this.Building.def.TexPath, null) + "_Right", false);
			}
			else
			{
				ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, this.Building.RoofDef);
				if (def != null && def.Building.SpringFlag > 0)
				{
					this.Building.View.ChangeSpr(ThingMgr.Instance.GetDef(g_emThingType.Building, "Door_SpringFestival").TexPath, true);
				}
				else
				{
					this.Building.View.ChangeSpr(this.Building.def.TexPath, true);
				}
			}
			this.Building.SetLightObstacle(false);
			this.Building.SetMissileObstacle(false);
			this.isopen = false;
		}

		/// <summary>
		/// Dir at open time; it decides which sprite is shown on close.
		/// </summary>
		private g_emThingDir olddir;

		private bool isopen;

		/// <summary>
		/// True when this door is its chain's HeadDoor, as set by SetHead.
		/// </summary>
		public bool IsHead;

		public Thing HeadDoor;

		/// <summary>
		/// Adjacent same-direction doors, kept symmetric by AddLink and RemoveLink.
		/// </summary>
		private List<BuildingHelperDoor> links = new List<BuildingHelperDoor>();

		private static g_emGridDir[] DownDirs = new g_emGridDir[]
		{
			g_emGridDir.Left,
			g_emGridDir.Right
		};

		private static g_emGridDir[] RightDirs = new g_emGridDir[]
		{
			g_emGridDir.Down,
			g_emGridDir.Up
		};
	}
}
