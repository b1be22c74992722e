/*
 * Runs one map command chosen by a command type passed on entry. OnModeEnter stores that type and
 * sets the selection options: rectangle selection over things by default, or single keys with no
 * things for Explore. It also shows the area overlay that the command works on. CheckThing decides
 * whether a grid key and thing suit the command. Apply2Thing carries it out by queueing a command
 * on the thing, queueing a per-key command, removing the thing, terrain or area grid, or stripping
 * pending commands. cmdtype is written only in OnModeEnter and read by every later hook, while
 * CancelMode lives only between the start and end of a drag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class UILogicMode_Command : UILogicMode_SelectThingsBase
	{
		/// <summary>
		/// Set from objs[0] in OnModeEnter. Every switch in this class branches on it.
		/// </summary>
		private g_emUICommandType cmdtype;
		/// <summary>
		/// Records what the cancel drag started on: 0 for no item, 1 for an actable item, 2 for a
		/// non-actable item. With LeftControl, a drag that starts on an actable item gives 1, so
		/// only actable items are flipped off and the rest are left alone.
		/// </summary>
		private int CancelMode;
		public UILogicMode_Command()
		{
			this.Mode = g_emUILogicMode.Command;
		}
		/// <summary>
		/// objs[0] must hold the command type, and an empty array throws. The selection flags are
		/// set first so that the command-specific branches below can override them.
		/// </summary>
		public override void OnModeEnter(params object[] objs)
		{
			base.OnModeEnter(objs);
			this.SelectThing = true;
			this.SelectMode = g_emSelectMode.Rect;
			this.CheckFog = true;
			this.CheckMapVaild = true;
			this.cmdtype = (g_emUICommandType)objs[0];
			// Each remove-area command shows the overlay with the same name that CheckThing and
			// Apply2Thing pass to CheckArea.
			if (this.cmdtype == g_emUICommandType.RemoveStorageArea)
			{
				AreaMgr.Instance.ShowAllArea("Storage");
			}
			if (this.cmdtype == g_emUICommandType.RemovePlantArea)
			{
				AreaMgr.Instance.ShowAllArea("Plant");
			}
			if (this.cmdtype == g_emUICommandType.RemoveDiscipleAreaPlant)
			{
				AreaMgr.Instance.ShowAllArea("DisciplePlant");
			}
			if (this.cmdtype == g_emUICommandType.RemoveTangArea)
			{
				AreaMgr.Instance.ShowAllArea("Tang");
			}
			// Explore selects single grid keys rather than things and ignores fog, so unexplored
			// grids can be chosen.
			if (this.cmdtype == g_emUICommandType.Explore)
			{
				this.CheckFog = false;
				this.SelectThing = false;
				this.SelectMode = g_emSelectMode.Single;
			}
			// Cancel ignores fog but still requires a valid map key.
			if (this.cmdtype == g_emUICommandType.CancelCMD)
			{
				this.CheckMapVaild = true;
				this.CheckFog = false;
			}
			// These range tests depend on enum order: types from Log through DiscipleAreaPlant
			// show help 2, and types from AreaTang upward show help 3.
			if (this.cmdtype >= g_emUICommandType.Log && this.cmdtype <= g_emUICommandType.DiscipleAreaPlant)
			{
				UILogicMgr.Instance.ShowMiniHelp(2, true);
			}
			if (this.cmdtype >= g_emUICommandType.AreaTang)
			{
				UILogicMgr.Instance.ShowMiniHelp(3, true);
			}
		}
		public override void OnModeStep(int key, float dt)
		{
		}
		/// <summary>
		/// Passes null in place of an area name, pairing with the ShowAllArea calls made on entry
		/// and in OnApplyFinish.
		/// </summary>
		public override void OnModeLeave()
		{
			AreaMgr.Instance.ShowAllArea(null);
			base.OnModeLeave();
		}
		public override void OnClickMap(Vector3 v, int key, int bnt)
		{
			base.OnClickMap(v, key, bnt);
		}
		public override void OnDragBegin(Vector3 pos, int key, int bnt)
		{
			// beginkey is read after the base call. CancelMode is decided once, from the Item at
			// the start grid of the drag.
			base.OnDragBegin(pos, key, bnt);
			if (this.cmdtype == g_emUICommandType.CancelCMD)
			{
				this.CancelMode = 0;
				Thing thingAtGrid = World.Instance.map.Things.GetThingAtGrid(this.beginkey, g_emThingType.Item);
				if (thingAtGrid != null)
				{
					this.CancelMode = ((!thingAtGrid.Actable) ? 2 : 1);
				}
			}
		}
		/// <summary>
		/// Resetting to 0 means that a later cancel without a drag toggles each item on its own.
		/// </summary>
		public override void OnDragEnd(Vector3 pos, int key, int bnt)
		{
			base.OnDragEnd(pos, key, bnt);
			this.CancelMode = 0;
		}
		/// <summary>
		/// For key-only commands such as floor, area, Explore and OutFire, t is not read and only
		/// key matters.
		/// </summary>
		protected override void Apply2Thing(int key, Thing t)
		{
			switch (this.cmdtype)
			{
			case g_emUICommandType.Log:
				t.AddCommandIfNotExist("Log", new object[0]);
				break;
			case g_emUICommandType.Hunting:
				t.AddCommandIfNotExist("Hunting", new object[0]);
				break;
			case g_emUICommandType.ClearMine:
				// The Clear commands remove the thing at once, with no job queued.
				ThingMgr.Instance.RemoveThing(t, false, false);
				break;
			case g_emUICommandType.Mine:
				t.AddCommandIfNotExist("Mine", new object[0]);
				break;
			case g_emUICommandType.Melting:
			{
				// CheckThing admits only Item things here, so the cast gives an ItemThing. Melting
				// first makes the item actable and then queues the command.
				ItemThing itemThing = t as ItemThing;
				if (!itemThing.Actable)
				{
					itemThing.SetActable(true);
				}
				t.AddCommandIfNotExist("Melting", new object[0]);
				break;
			}
			case g_emUICommandType.ClearItem:
				ThingMgr.Instance.RemoveThing(t, false, false);
				break;
			case g_emUICommandType.ClearBuilding:
				ThingMgr.Instance.RemoveThing(t, false, false);
				break;
			case g_emUICommandType.Cutoff:
			case g_emUICommandType.ClearPlant:
				// In Build game mode, cutting deletes the plant outright. Otherwise it queues
				// Cutoff with the argument true.
				if (GameWatch.Instance.Mode == g_emGameMode.Build)
				{
					ThingMgr.Instance.RemoveThing(t, false, false);
				}
				else
				{
					t.AddCommandIfNotExist("Cutoff", new object[]
					{
						true
					});
				}
				break;
			case g_emUICommandType.Harvest:
				t.AddCommandIfNotExist("Harvest", new object[0]);
				break;
			case g_emUICommandType.Dismantle:
			{
				BuildingThing buildingThing = t as BuildingThing;
				// With LeftControl held, Dismantle rebuilds a destroyed building by returning it
				// to WaitMats and re-adding its material need. Buildings in any other state are
				// untouched.
				if (Input.GetKey(KeyCode.LeftControl))
				{
					if (buildingThing.BuildingState == g_emBuildingState.Destroied)
					{
						buildingThing.ChangeState(g_emBuildingState.WaitMats);
						buildingThing.AddMatNeed();
					}
				}
				else if (buildingThing.BuildingState == g_emBuildingState.Destroied || buildingThing.BuildingState == g_emBuildingState.JustBuild || buildingThing.BuildingState == g_emBuildingState.Wait || buildingThing.BuildingState == g_emBuildingState.WaitMats || buildingThing.BuildingState == g_emBuildingState.WaitStuff || (t.def.Building.BeMade != null && t.def.Building.BeMade.CostStuffCount <= 0 && t.def.Building.BeMade.CostItems == null))
				{
					// A building that is destroyed, not yet complete, or whose BeMade needs no
					// stuff count and no items is removed at once with the true flag. Any other
					// building gets a Dismantle job instead.
					ThingMgr.Instance.RemoveThing(t, true, false);
				}
				else
				{
					t.AddCommandIfNotExist("Dismantle", new object[0]);
				}
				break;
			}
			case g_emUICommandType.RemoveFloor:
			case g_emUICommandType.ClearFloor:
				// Build mode strips the floor terrain at the key directly. Otherwise a RemoveFloor
				// command is queued for that key.
				if (World.Instance.GameMode == g_emGameMode.Build)
				{
					World.Instance.map.Terrain.RemoveTerrain(key, true);
				}
				else
				{
					CommandMgr.Instance.AddSingleCMD("RemoveFloor", key, new object[0]);
				}
				break;
			case g_emUICommandType.RemovePlantArea:
			{
				// CheckThing only accepts keys covered by an area with this name, so CheckArea
				// returns an area here. RemoveGrid drops just this key from it.
				AreaBase areaBase = AreaMgr.Instance.CheckArea(key, "Plant");
				areaBase.RemoveGrid(key);
				break;
			}
			case g_emUICommandType.RemoveTangArea:
			{
				AreaBase areaBase2 = AreaMgr.Instance.CheckArea(key, "Tang");
				areaBase2.RemoveGrid(key);
				break;
			}
			case g_emUICommandType.RemoveDiscipleAreaPlant:
			{
				AreaBase areaBase = AreaMgr.Instance.CheckArea(key, "DisciplePlant");
				areaBase.RemoveGrid(key);
				break;
			}
			case g_emUICommandType.RemoveStorageArea:
			{
				AreaBase areaBase3 = AreaMgr.Instance.CheckArea(key, "Storage");
				areaBase3.RemoveGrid(key);
				break;
			}
			case g_emUICommandType.CancelCMD:
			{
				// Each list is copied before looping, so removals inside the loop do not disturb
				// enumeration of the grid's own list.
				List<Thing> thingsAtGrid = World.Instance.map.Things.GetThingsAtGrid(key);
				if (thingsAtGrid != null)
				{
					Thing[] array = new Thing[thingsAtGrid.Count];
					thingsAtGrid.CopyTo(array);
					Thing[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						Thing thing = array2[i];
						// LeftControl turns cancel into an Actable toggle on items, filtered by
						// CancelMode. For example, with CancelMode 2 only non-actable items are
						// flipped to actable.
						if (Input.GetKey(KeyCode.LeftControl))
						{
							if (thing.ThingType == g_emThingType.Item)
							{
								if (this.CancelMode == 0)
								{
									thing.SetActable(!thing.Actable);
								}
								else if (this.CancelMode == 1 && thing.Actable)
								{
									thing.SetActable(!thing.Actable);
								}
								else if (this.CancelMode == 2 && !thing.Actable)
								{
									thing.SetActable(!thing.Actable);
								}
							}
						}
						else
						{
							// Without Control, every pending job type that this class queues is
							// removed from each thing on the key.
							thing.RemoveCommand("Log", false);
							thing.RemoveCommand("Mine", false);
							thing.RemoveCommand("Cutoff", false);
							thing.RemoveCommand("Harvest", false);
							thing.RemoveCommand("Dismantle", false);
							thing.RemoveCommand("RemoveFloor", false);
							thing.RemoveCommand("Explore", false);
							thing.RemoveCommand("OutFire", false);
							thing.RemoveCommand("Melting", false);
							thing.RemoveCommand("Hunting", false);
							// Non-virtual buildings that are still waiting to be built, or that
							// cost nothing to make, are deleted. Unlike Dismantle, this list
							// leaves out destroyed buildings.
							if (thing.ThingType == g_emThingType.Building && thing.def.Building.IsVirtualBuilding <= 0)
							{
								BuildingThing buildingThing = thing as BuildingThing;
								if (buildingThing.BuildingState == g_emBuildingState.JustBuild || buildingThing.BuildingState == g_emBuildingState.Wait || buildingThing.BuildingState == g_emBuildingState.WaitMats || buildingThing.BuildingState == g_emBuildingState.WaitStuff || (thing.def.Building.BeMade != null && thing.def.Building.BeMade.CostStuffCount <= 0 && thing.def.Building.BeMade.CostItems == null))
								{
									ThingMgr.Instance.RemoveThing(thing, true, false);
								}
							}
						}
					}
				}
				// NPCs are held in a separate per-key list, so Hunting marks on animals are
				// cleared here.
				List<Npc> npcByKey = World.Instance.map.Things.GetNpcByKey(key);
				if (npcByKey != null)
				{
					Npc[] array3 = new Npc[npcByKey.Count];
					npcByKey.CopyTo(array3);
					Npc[] array4 = array3;
					for (int j = 0; j < array4.Length; j++)
					{
						Npc npc = array4[j];
						npc.RemoveCommand("Hunting", false);
					}
				}
				// Virtual buildings are also listed separately and are removed outright with the
				// false flag.
				List<BuildingThing> virtualBuildings = World.Instance.map.Things.GetVirtualBuildings(key);
				if (virtualBuildings != null)
				{
					BuildingThing[] array5 = new BuildingThing[virtualBuildings.Count];
					virtualBuildings.CopyTo(array5);
					BuildingThing[] array6 = array5;
					for (int k = 0; k < array6.Length; k++)
					{
						BuildingThing thing2 = array6[k];
						ThingMgr.Instance.RemoveThing(thing2, false, false);
					}
				}
				break;
			}
			// Explore and OutFire are per-key commands and are not attached to any thing.
			case g_emUICommandType.Explore:
				CommandMgr.Instance.AddSingleCMD("Explore", key, new object[0]);
				break;
			case g_emUICommandType.OutFire:
				CommandMgr.Instance.AddSingleCMD("OutFire", key, new object[0]);
				break;
			default:
				GException.G_Assert(false, null);
				break;
			}
		}
		/// <summary>
		/// Shows the overlay again after applying, for RemoveStorageArea, AreaPlant,
		/// DiscipleAreaPlant and AreaTang.
		/// </summary>
		protected override void OnApplyFinish(bool did)
		{
			if (this.cmdtype == g_emUICommandType.RemoveStorageArea)
			{
				AreaMgr.Instance.ShowAllArea("Storage");
			}
			else if (this.cmdtype == g_emUICommandType.AreaPlant)
			{
				AreaMgr.Instance.ShowAllArea("Plant");
			}
			else if (this.cmdtype == g_emUICommandType.DiscipleAreaPlant)
			{
				AreaMgr.Instance.ShowAllArea("DisciplePlant");
			}
			else if (this.cmdtype == g_emUICommandType.AreaTang)
			{
				AreaMgr.Instance.ShowAllArea("Tang");
			}
		}
		/// <summary>
		/// A false return rejects the key or thing. Cases that break fall through to the final
		/// return true, and an unknown type asserts and then also returns true.
		/// </summary>
		protected override bool CheckThing(int key, Thing t)
		{
			switch (this.cmdtype)
			{
			case g_emUICommandType.Log:
				// Log accepts only a living, visible plant whose harvest definition has the Cut
				// tag.
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Plant)
				{
					return false;
				}
				if (t.def.Harvest == null || t.def.Harvest.HarvestTag == null)
				{
					return false;
				}
				if (!t.def.Harvest.CheckHarvestTag(g_emHarvestTag.Cut))
				{
					return false;
				}
				if (!(t as PlantThing).IsAlive || (t as PlantThing).IsHide)
				{
					return false;
				}
				break;
			// Mine and ClearMine need a plant with the Dig tag and a harvest value that is not
			// zero.
			case g_emUICommandType.Mine:
			case g_emUICommandType.ClearMine:
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Plant)
				{
					return false;
				}
				if (t.def.Harvest == null || t.def.Harvest.HarvestTag == null)
				{
					return false;
				}
				if (!t.def.Harvest.CheckHarvestTag(g_emHarvestTag.Dig))
				{
					return false;
				}
				if ((t as PlantThing).GetHarvestValue() == 0f)
				{
					return false;
				}
				break;
			case g_emUICommandType.Melting:
			// Items must have a count and be valid, not hidden and with FreeCount above zero, so
			// Melting and ClearItem skip stacks that are fully claimed.
			case g_emUICommandType.ClearItem:
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Item)
				{
					return false;
				}
				if (t.Count == 0)
				{
					return false;
				}
				if ((t as ItemThing) == null || !(t as ItemThing).IsValid || (t as ItemThing).IsHide || (t as ItemThing).FreeCount <= 0)
				{
					return false;
				}
				break;
			case g_emUICommandType.Hunting:
			{
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Npc)
				{
					return false;
				}
				Npc npc = t as Npc;
				// Hunting targets only live, valid, visible animals that are not player things or
				// corpses.
				if (npc == null || npc.IsHide || npc.IsDeath || !npc.IsValid || npc.IsPlayerThing || npc.IsCorpse || npc.Race.RaceType != g_emNpcRaceType.Animal)
				{
					return false;
				}
				break;
			}
			case g_emUICommandType.ClearBuilding:
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Building)
				{
					return false;
				}
				break;
			case g_emUICommandType.Cutoff:
			case g_emUICommandType.ClearPlant:
				if (t == null)
				{
					return false;
				}
				// Cutting rejects mine and object plant kinds as well as destroyed plants.
				if (t.ThingType != g_emThingType.Plant || t.def.Plant.Kind == g_emPlantKind.Mine || t.def.Plant.Kind == g_emPlantKind.Object || (t as PlantThing).PlantState == g_emPlantState.Destroied)
				{
					return false;
				}
				break;
			case g_emUICommandType.Harvest:
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Plant)
				{
					return false;
				}
				if (t.def.Harvest == null || t.def.Harvest.HarvestTag == null)
				{
					return false;
				}
				// Harvest accepts a plant that carries any one of the Harvest, SquatCollection or
				// StandCollection tags.
				if (!t.def.Harvest.CheckHarvestTag(g_emHarvestTag.Harvest) && !t.def.Harvest.CheckHarvestTag(g_emHarvestTag.SquatCollection) && !t.def.Harvest.CheckHarvestTag(g_emHarvestTag.StandCollection))
				{
					return false;
				}
				if ((t as PlantThing).GetHarvestValue() == 0f || (t as PlantThing).PlantState == g_emPlantState.Destroied)
				{
					return false;
				}
				break;
			case g_emUICommandType.Dismantle:
			{
				if (t == null)
				{
					return false;
				}
				if (t.ThingType != g_emThingType.Building)
				{
					return false;
				}
				return true;
			}
			case g_emUICommandType.RemoveFloor:
			case g_emUICommandType.ClearFloor:
			{
				// A floor normally qualifies when IsFloor is above 0. A floor over water that also
				// has a building on it is refused, so removing that floor is blocked while the
				// building stands.
				TerrainDef terrain = WorldMgr.Instance.curWorld.map.Terrain.GetTerrain(key);
				bool flag = terrain != null && terrain.IsFloor > 0;
				if (flag && WorldMgr.Instance.curWorld.map.Terrain.GetTerrainUnder(key).IsWater && WorldMgr.Instance.curWorld.map.Things.GetThingAtGrid(key, g_emThingType.Building) != null)
				{
					flag = false;
				}
				return flag;
			}
			case g_emUICommandType.RemoveStorageArea:
				return AreaMgr.Instance.CheckArea(key, "Storage") != null;
			case g_emUICommandType.RemoveTangArea:
				return AreaMgr.Instance.CheckArea(key, "Tang") != null;
			case g_emUICommandType.RemovePlantArea:
				return AreaMgr.Instance.CheckArea(key, "Plant") != null;
			case g_emUICommandType.RemoveDiscipleAreaPlant:
				return AreaMgr.Instance.CheckArea(key, "DisciplePlant") != null;
			case g_emUICommandType.CancelCMD:
				// Cancel accepts a key that holds any thing, NPC or virtual building, which
				// matches the three lists that Apply2Thing walks.
				if (World.Instance.map.Things.GetThingsAtGrid(key) != null && World.Instance.map.Things.GetThingsAtGrid(key).Count > 0)
				{
					return true;
				}
				if (World.Instance.map.Things.GetNpcByKey(key) != null && World.Instance.map.Things.GetNpcByKey(key).Count > 0)
				{
					return true;
				}
				return World.Instance.map.Things.GetVirtualBuildings(key) != null && World.Instance.map.Things.GetVirtualBuildings(key).Count > 0;
			case g_emUICommandType.Explore:
				return true;
			case g_emUICommandType.OutFire:
				// OutFire accepts only keys where the fire spread power is above zero.
				return World.Instance.map.Spread.GetSpreadPower(key, g_emSpreadKind.Fire) > 0;
			default:
				GException.G_Assert(false, null);
				break;
			}
			return true;
		}
		/// <summary>
		/// Maps the command to the thing type it selects. Key-based commands and any unlisted type
		/// map to None.
		/// </summary>
		protected override g_emThingType GetThingType()
		{
			switch (this.cmdtype)
			{
			case g_emUICommandType.Log:
			case g_emUICommandType.Mine:
			case g_emUICommandType.Cutoff:
			case g_emUICommandType.Harvest:
			case g_emUICommandType.AreaStorage:
			case g_emUICommandType.AreaPlant:
			case g_emUICommandType.DiscipleAreaPlant:
			case g_emUICommandType.ClearPlant:
			case g_emUICommandType.ClearMine:
				return g_emThingType.Plant;
			case g_emUICommandType.Dismantle:
			case g_emUICommandType.ClearBuilding:
				return g_emThingType.Building;
			case g_emUICommandType.RemoveFloor:
			case g_emUICommandType.RemoveStorageArea:
			case g_emUICommandType.RemovePlantArea:
			case g_emUICommandType.RemoveDiscipleAreaPlant:
			case g_emUICommandType.CancelCMD:
			case g_emUICommandType.Explore:
			case g_emUICommandType.OutFire:
			case g_emUICommandType.AreaTang:
			case g_emUICommandType.RemoveTangArea:
			case g_emUICommandType.ClearFloor:
				return g_emThingType.None;
			case g_emUICommandType.Hunting:
				return g_emThingType.Npc;
			case g_emUICommandType.Melting:
			case g_emUICommandType.ClearItem:
				return g_emThingType.Item;
			}
			return g_emThingType.None;
		}
	}
}
