/*
 * Lets the player place a building definition on the map, either with a single click or by
 * dragging out a line or rectangle of grid cells. OnModeEnter resolves the building name, the
 * stuff and any building being moved, then builds the collider data and a sprite preview.
 * OnModeStep redraws tinted tiles or the preview as the hovered cell changes, and shows head
 * messages. Validity flows through CheckThing into CheckPutDown, and placement goes through
 * Apply2Thing, either after a short click delay or for each valid cell when a drag ends. The
 * isdraging flag is shared by click, drag and the delayed click coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using fz = FairyGUI;

namespace XiaWorld
{
	public class UILogicMode_Build : UILogicModeBase
	{
		private string buildname;
		/// <summary>
		/// Facing used for the collider and the placed building. It is reset to Down on every mode
		/// entry, and Apply2Thing may rotate it.
		/// </summary>
		private g_emThingDir dir = g_emThingDir.Down;

		private bool isdraging = false;
		/// <summary>
		/// Grid key where the drag started; each drag callback combines it with the current key to
		/// get the line or rectangle.
		/// </summary>
		private int beginkey;

		private Map map;


		private ThingDef def;
		/// <summary>
		/// Collider grids of def for the current dir, rebuilt by ChangeDir.
		/// </summary>
		private CollierData coldata;
		private g_emSelectMode buildmode;

		private BuildingView preView;

		/// <summary>
		/// When set, placement moves this existing building rather than creating a new one.
		/// MoveBuildingItem also receives a MoveBuilding command.
		/// </summary>
		private BuildingThing MoveBuilding;
		private ItemThing MoveBuildingItem;

		private ThingDef StuffDef;

		/// <summary>
		/// Remembered only for fresh builds, so entering the mode without arguments repeats the
		/// last plain build.
		/// </summary>
		public string LastBuildName;
		private ThingDef LastStuff;

		/// <summary>
		/// Key hovered in the previous step. OnModeStep does nothing while it is unchanged, and
		/// Apply2Thing sets it to 0 to force a redraw.
		/// </summary>
		int lastkey;

		private int DragingLast;

		public UILogicMode_Build ()
		{
			Mode = g_emUILogicMode.Build;
		}

		public override void OnModeEnter (params object[] objs)
		{
			// With no arguments the last build and stuff are reused. If nothing was built yet, the
			// mode falls back to Select before map or def are read.
			dir = g_emThingDir.Down;if (objs.Length == 0) {
				buildname = LastBuildName;
				StuffDef = LastStuff;
				MoveBuilding = null;
				MoveBuildingItem = null;
				if (string.IsNullOrEmpty (buildname)) {
					UILogicMgr.Instance.ChangeMode (g_emUILogicMode.Select);
					return;
				}
					
			} else {

				// Argument order is name, stuff ThingDef (WoodDef if absent), building to move,
				// then item.
				buildname = objs [0] as string;
				if (objs.Length > 1) {
					StuffDef = (ThingDef)objs [1];
				} else {
					StuffDef = ThingMgr.WoodDef;
				}
				if (objs.Length > 2) {
					MoveBuilding = (BuildingThing)objs [2];
				} else {
					MoveBuilding = null;
				}
				if (objs.Length > 3) {
					MoveBuildingItem = (ItemThing)objs [3];
				} else {
					MoveBuildingItem = null;
				}
				// Moves are not remembered, so they never become the repeat target.
				if (MoveBuilding == null && MoveBuildingItem == null && !string.IsNullOrEmpty (buildname)) {
					LastBuildName = buildname;
					LastStuff = StuffDef;
				}


			}

			map = WorldMgr.Instance.curWorld.map;
			def = ThingMgr.Instance.GetDef (g_emThingType.Building, buildname);
			buildmode = def.Building.BuildMode;

			// ChangeDir fills the fresh collider data; OnModeStep relies on its Center and
			// RenderOffset.
			coldata = new CollierData ();
			ChangeDir ();

			// Defs without a texture path are previewed as tiles in OnModeStep. Otherwise one
			// sprite preview object is created once and reused on later entries.
			if (string.IsNullOrEmpty (def.TexPath)) {
				if (preView != null) {
					preView.gameObject.SetActive (false);
				}
			} else {
				if (preView == null) {
					GameObject go = ResourceLoader.Inst.NewGameObject ("Building/BuildingTemplate");
					preView = go.GetComponent<BuildingView> ();
					preView.Building = null;
				}
				preView.gameObject.SetActive (true);
				preView.ChangeSpr (def.GetTexPath (), StuffDef, def.Name, true, false);
				preView.Spr.transform.localScale = Vector3.one * def.TexScale;
				preView.Spr.sortingLayerName = "UI";
				preView.CloseElementArea ();
				// The element ring appears only with fengshui on and a nonzero element. Its kind
				// falls back to the stuff's kind, and its radius is one larger, so radius 2 shows
				// 3.
				if (def.Element != null && def.Element.Value != 0 && World.Instance.Fengshui) {

					g_emElementKind e = def.Element.Kind;
					if (e == g_emElementKind.None && StuffDef != null) {
						e = StuffDef.ElementKind;
					}
					if (e != g_emElementKind.None) {
						preView.ShowElementArea (def.Element.Radius + 1, e);
					}
				}
			}

			// Room-making buildings get a different head message from other buildings.
			if (def.Building.CanMakeRoom > 0) {
				Wnd_GameMain.Instance.BeginHeadMsg (TFMgr.Get ("房间最小面积为4，最大面积为400"));
			} else {
				Wnd_GameMain.Instance.BeginHeadMsg (TFMgr.Get ("选择建造地点"));
			}

			// The grid mask appears only if the global ShowBuildLine setting is positive;
			// OnModeLeave hides it.
			if (GlobleDataMgr.Instance.GetInt ("ShowBuildLine", 0) > 0) {

				MapCamera.Instance.ShowGridMask (true);
			}
			
		}

		public void ChangeDir ()
		{
			// The grids depend on direction, so this must run again whenever dir changes.
			coldata.Init (def.Collider.GetGridsData (dir), def.Collider.Offset);
		}

		public override void OnClickMap (Vector3 v, int key, int bnt)
		{
			// Clicks are ignored while dragging or for any button other than 0.
			if (isdraging || bnt != 0) {
				return;
			}
			// Only the cheap check runs here; placement is deferred 0.05 s through a coroutine.
			if (CheckThing (key) > 0) {
				GameWatch.Instance.StartMonoCoroutine (ClickDelay (key));
			}

		}

		public override void OnDestroy ()
		{
		}

		IEnumerator ClickDelay (int key)
		{
			// The delay lets a drag that starts right after the press set isdraging, so the click
			// does not also place a building.
			yield return new WaitForSeconds (0.05f);
			if (isdraging) {
				yield break;
			}
			Apply2Thing (key, false);

		}

		public override void OnModeStep (int key, float dt)
		{

			// Over FairyGUI UI nothing is done and lastkey stays stale, so the step reruns once
			// the pointer returns.
			if (fz.Stage.isTouchOnUI) {
				return;
			}
			if (key == lastkey) {
				return;
			}
			MapCamera.Instance.SetGridMaskPos (GridMgr.Inst.Grid2Postion (key));
			int checkret = 1;
			// && binds tighter than ||, so this reads (def has a tile ID) or (def is a floor).
			// Floors take their tile from the floor terrain def.
			if (def != null && def.TileID != 0 || def.Building.IsFloor > 0) {
				Color kcolor = def.Color;
				int tileID = def.TileID;
				if (def.Building.IsFloor > 0) {
					tileID = TerrainMgr.Instance.GetTerraniDef (def.Building.FloorDefName).TiledID;
				}
				// The colour starts as def.Color. With BeMaterial stuff the main colour is used,
				// then the floor colour, then the roof colour; NoColour forces white, and each
				// later check overrides the earlier ones.
				if (StuffDef != null && def.Building.BeMade.InheritStuffTileID != 0 || def.Building.IsFloor > 0) {

					if (StuffDef.Item.BeMaterial != null) {

						kcolor = StuffDef.Item.BeMaterial.ColorWhenBeMain;
						if (def.Building.IsFloor > 0) {
							kcolor = StuffDef.Item.BeMaterial.ColorWhenBeFloor;
						}
						if (def.Building.IsRoof > 0) {
							kcolor = StuffDef.Item.BeMaterial.ColorWhenBeRoof;
						}

						if (def.Building.NoColour > 0) {
							kcolor = Color.white;
						}


					}

				}

				int rkey = key;
				int lkey = lastkey;
				// Roof tiles are drawn one cell up, for both the current and the previous key.
				if (def.Building.IsRoof > 0) {
					rkey = GridMgr.Inst.GetGrid (key, g_emGridDir.Up, false);
					lkey = GridMgr.Inst.GetGrid (lastkey, g_emGridDir.Up, false);
				}
				MapRender.Instance.SetTileData (g_emTileMapType.BuildingUI, 
					rkey, lkey,
					tileID,
					dir);
				// Cells that fail the cheap check are tinted red instead of the stuff colour.
				checkret = CheckThing (key);
				if (checkret > 0) {
					MapRender.Instance.SetTileColor (g_emTileMapType.BuildingUI, 
						rkey, lkey,
						kcolor
					);
				} else {
					MapRender.Instance.SetTileColor (g_emTileMapType.BuildingUI, 
						rkey, lkey,
						Color.red);
					

				}


			}
			// For the sprite path, the tile layer is cleared, the preview is moved to the key
			// position plus RenderOffset, and the full check collects a result for each cell.
			if (!string.IsNullOrEmpty (def.TexPath)) {
				
				MapRender.Instance.GetTilemap(g_emTileMapType.BuildingUI).ClearMap ();
				Vector2 offset = coldata.Center;
				if (preView != null) {
					preView.transform.position = map.World.Key2Position (key) + coldata.RenderOffset;
					List<int[]> ob = new List<int[]> ();
					checkret = CheckThing (key, ref ob);
					if (checkret > 0) {
						preView.Spr.color = Color.white;
					} else {
						preView.Spr.color = Color.red;

					}
					// Codes from CheckPutDown map to markers: -1 blocked footprint (red, tile 2),
					// -2 blocked workspace (red, tile 3), 2 free workspace (yellow, tile 3), and 1
					// free footprint (translucent green, tile 2).
					Color c1 = new Color (0, 1, 0, 0.8f), c2 = Color.red, c3 = Color.yellow;

					MapRender.Instance.CleanTileData (g_emTileMapType.BuildingShowUI);
					foreach (int[] keys in ob) {
						Color c = c1;
						int csp = 2;
						if (keys [1] == -1) {
							c = c2;
						} else if (keys [1] == -2) {
							csp = 3;
							c = c2;
						} else if (keys [1] == 2) {
							csp = 3;
							c = c3;
						}
						MapRender.Instance.SetTileData (g_emTileMapType.BuildingShowUI, 
							keys [0], 0, csp,
							g_emThingDir.Down, c);

					}

				}

			}

			// checkret stays 1 when neither path ran. Fengshui shows only for valid spots, and
			// errors replace the cleared message.
			Wnd_GameMain.Instance.ChangeHeadMsg (null);
			if (def.Building.NoFengshui <= 0 && checkret > 0 && World.Instance.Fengshui) {
				UpdateFengshui (key);
			}
			// -2 shows the MaxCount limit; -1 and -3 share one generic message.
			if (checkret < 0) {
				if (checkret == -2) {
					Wnd_GameMain.Instance.ChangeHeadMsg (string.Format (TFMgr.Get ("[color=#ff0000]已达到最大拥有个数:{0}[/color]"), def.Building.MaxCount));
				} else {
					Wnd_GameMain.Instance.ChangeHeadMsg (TFMgr.Get ("<font color=#FF0000>地点不适合</font>"));
				}

			}
			// Recorded so the next step skips work until the cursor moves.
			lastkey = key;
		}

		/// <summary>
		/// Averages the element power over the footprint cells, or over just key when the footprint
		/// is empty. For example, cells with power 3 and 5 give 4, which GetBuildingFengshui maps
		/// to a rank shown in the head message. The element kind falls back to the stuff's kind.
		/// </summary>
		void UpdateFengshui (int key)
		{
			float isqk = 1;
			float power = 0;
			List<int> space = coldata.GetObstacle (key);
			if (space.Count == 0) {
				space.Add (key);
			}
			g_emElementKind e = def.ElementKind;
			if (e == g_emElementKind.None && StuffDef != null) {
				e = StuffDef.ElementKind;
			}
			for (int i = 0; i < space.Count; i++) {
				int k = space [i];

				power += map.GetElementPower (k, e);
			}
			isqk = power / space.Count;

			g_emFengshuiRank g_emFs = GameDefine.GetBuildingFengshui (isqk);
			Wnd_GameMain.Instance.ChangeHeadMsg (TFMgr.Get ("风水:") + GameDefine.FengshuiTxts [g_emFs]);
		}

		/// <summary>
		/// Undoes what OnModeEnter and OnModeStep displayed: tip, preview, three tile layers, head
		/// message and grid mask.
		/// </summary>
		public override void OnModeLeave ()
		{

			if (Wnd_TipMouse.Instance != null) {
				Wnd_TipMouse.Instance.Hide ();
			}
			if (preView != null) {
				preView.gameObject.SetActive (false);
			}
			MapRender.Instance.CleanTileData (g_emTileMapType.BuildingUI);
			MapRender.Instance.CleanTileData (g_emTileMapType.SelectUI);
			MapRender.Instance.CleanTileData (g_emTileMapType.BuildingShowUI);

			Wnd_GameMain.Instance.EndHeadMsg ();

			MapCamera.Instance.ShowGridMask (false);
		}

		public override void OnDragBegin (Vector3 pos, int key, int bnt)
		{
			// Drags start only for button 0, a nonzero key and a non-Single build mode. Setting
			// isdraging cancels a pending click coroutine.
			if (bnt != 0 || key == 0 || buildmode == g_emSelectMode.Single) {
				return;
			}
			if (fz.Stage.isTouchOnUI) {
				return;
			}
			isdraging = true;
			beginkey = key;
		}

		/// <summary>
		/// Returns true when every footprint cell is buildable; a null footprint passes outright.
		/// Without justchek, workspace cells are appended and tracked in dragings. A blocked
		/// workspace cell is reported as -2 but does not fail the result. With justchek, the first
		/// blocked footprint cell returns false and ob is untouched.
		/// </summary>
		bool CheckPutDown (int key, ref List<int[]> ob, bool justchek = false)
		{
			List<int> space = coldata.GetObstacle (key);
			if (space == null) {
				return true;
			}
			// Doors and empty footprints also test the anchor cell itself.
			if (def.Building.IsDoor > 0 || space.Count == 0) {
				space.Add (key);
			}
			List<int> dragings = new List<int> ();
			if (!justchek && coldata.Workspaces.Count > 0) {
				for (int i = 0; i < coldata.Workspaces.Count; i++) {
					int kwork = coldata.GetKey (key, coldata.Workspaces [i]);
					if (!space.Contains (kwork)) {
						space.Add (kwork);
						dragings.Add (kwork);
					}
				}
			}

			bool isallv = true;
			for (int i = 0; i < space.Count; i++) {
				int k = space [i];
				bool isv = true;
				// The loop runs a single pass. Any goto leaves isv true, meaning blocked; reaching
				// isv = false means every test passed.
				while (true) {
					if (!GridMgr.Inst.KeyVaild (k)) {
						goto exit1;
					}
					// Darkness is tested on the anchor key, not on k.
					if (World.Instance.map.IsInDark (key, true)) {
						goto exit1;
					}
					if (def.Building.IsVirtualBuilding == 0) {
						BuildingThing bd = map.Things.GetThingAtGrid (k, g_emThingType.Building) as BuildingThing;
						if (bd != null) {
							// A door may overlap a room-making building still waiting for
							// materials; Apply2Thing removes that building. Workspace cells
							// tolerate buildings with a Slow or None collider or no obstacle keys.
							if (def.Building.IsDoor > 0 && bd.def.Building.CanMakeRoom > 0 && bd.BuildingState == g_emBuildingState.WaitMats) {
								
							} else if (dragings.Contains (k)) {
								if (bd.def.ColliderKind == g_emColliderKind.Slow || bd.def.ColliderKind == g_emColliderKind.None) {
									
								} else if (bd.GetObstacleKeys () == null || bd.GetObstacleKeys ().Count == 0) {
									
								} else {
									goto exit1;
								}

							} else {
								goto exit1;
							}
						}
						Thing pl = map.Things.GetThingAtGrid (k, g_emThingType.Plant);
						if (pl != null && pl.def.Plant.Kind == g_emPlantKind.Mine) {
							goto exit1;
						}
					}
					// A roof needs a completed room-making building under the cell, without the
					// same roof and stuff already on it.
					if (def.Building.IsRoof > 0) {
						Thing t = map.Things.GetThingAtGrid (k, g_emThingType.Building);
						if (t == null) {
							goto exit1;
						}
						if (((BuildingThing)t).BuildingState < g_emBuildingState.Complete) {
							goto exit1;
						}
						if (t == null || t.def.Building != null && t.def.Building.CanMakeRoom == 0 || t.RoofDef == def.Name && t.RoofStuff == StuffDef.Name) {
							goto exit1;
						}
					}
					// A floor is refused on mines, on impassable room-making buildings, and on
					// terrain that rejects this floor and stuff.
					if (def.Building.IsFloor > 0) {
						Thing pl = map.Things.GetThingAtGrid (k, g_emThingType.Plant);
						if (pl != null && pl.def.Plant.Kind == g_emPlantKind.Mine) {
							goto exit1;
						}
						Thing b2 = map.Things.GetThingAtGrid (k, g_emThingType.Building);
						if (b2 != null && b2.def.ColliderKind == g_emColliderKind.NoPass && b2.def.Building.CanMakeRoom > 0) {
							goto exit1;
						}
						if (!map.Terrain.CheckTerrain (k, def.Name, StuffDef.Name)) {
							goto exit1;
						}

					}
					// A terrain filler needs a walkable cell not already of the fill terrain, and
					// no other filling virtual building there.
					if (!string.IsNullOrEmpty (def.Building.FillTarrain)) {
						if (!map.CheckGridWalkAble (k, false) || map.Terrain.GetTerrainUnder2Top (k).Name == def.Building.FillTarrain) {
							goto exit1;
						}
						List<BuildingThing> bds = map.Things.GetVirtualBuildings (k);
						if (bds != null) {
							foreach (BuildingThing b in bds) {
								if (!string.IsNullOrEmpty (b.def.Building.FillTarrain)) {
									goto exit1;
								}
							}
						}
					}

					TerrainDef td = map.Terrain.GetTerrain (k);
					// Floor terrain skips the affordance test; any other terrain must meet
					// TerrainAffordanceNeeded.
					if (td == null || td.TerrainType != g_emTerrainType.Floor && !td.CheckVaild (def.Building.TerrainAffordanceNeeded)) {
						goto exit1;
					}

					isv = false;
					exit1:
					break;
				}
				if (isv) {
					if (!dragings.Contains (k)) {
						if (ob != null) {
							ob.Add (new int[] { k, -1 });
						}
						isallv = false;
						if (justchek) {
							return false;
						}
					} else {
						if (ob != null) {
							ob.Add (new int[] { k, -2 });
						}
					}
				} else {
					if (ob != null) {
						if (!dragings.Contains (k)) {
							ob.Add (new int[] { k, 1 });
						} else {
							ob.Add (new int[] { k, 2 });
						}
					}
				}

			}


			return isallv;
		}

		/// <summary>
		/// This is the cheap check: -1 for an invalid key, -2 when the warehouse count reached
		/// MaxCount (MaxCount 1 with one built gives -2), -3 for a blocked footprint, 1 for valid.
		/// </summary>
		int CheckThing (int key)
		{
			if (!map.CheckKeyVaild (key)) {
				return -1;
			}
			if (World.Instance.Warehouse.GetBuildingCount (def.Name) >= def.Building.MaxCount) {
				return -2;
			}
			List<int[]> p = null;
			if (!CheckPutDown (key, ref p, true)) {
				return -3;
			}
			return 1;
			
		}

		/// <summary>
		/// The preview variant skips the key test, fills ob with per-cell codes including
		/// workspace, and clears the head message on success.
		/// </summary>
		int CheckThing (int key, ref List<int[]> ob)
		{
			if (World.Instance.Warehouse.GetBuildingCount (def.Name) >= def.Building.MaxCount) {
				return -2;
			}
			if (!CheckPutDown (key, ref ob)) {
				return -3;
			}
			Wnd_GameMain.Instance.ChangeHeadMsg (null);

			return 1;
		}


		void Apply2Thing (int key, bool draging = false)
		{
			// A virtual building replaces the first existing virtual building of the same kind at
			// key. A different floor is simply removed. The same floor def is removed and, on a
			// click, dir advances one step, wrapping past 4 to Up, while lastkey is reset to force
			// a redraw.
			if (def.Building.IsVirtualBuilding > 0) {
				List<BuildingThing> bds = map.Things.GetVirtualBuildings (key);
				if (bds != null) {
					foreach (BuildingThing b in bds) {
						if (def.Building.IsFloor > 0 && b.def.Building.IsFloor > 0) {
							if (b.def != def) {
								ThingMgr.Instance.RemoveThing (b, false);
							} else {
								ThingMgr.Instance.RemoveThing (b, false);
								if (!draging) {
									g_emThingDir od = b.Dir + 1;
									if ((int)od > 4) {
										od = g_emThingDir.Up;
									}
									dir = od;
								}
								lastkey = 0;
							}
						
							break;
						}
						if (def.Building.IsRoof > 0 && b.def.Building.IsRoof > 0) {
							ThingMgr.Instance.RemoveThing (b, false);
							break;
						}
					}
				}
			} else {
				// Mirrors the door exemption in CheckPutDown by removing the waiting room-making
				// building.
				BuildingThing bt = map.Things.GetThingAtGrid (key, g_emThingType.Building) as BuildingThing;
				if (bt != null) {
					if (def.Building.IsDoor > 0 && bt.def.Building.CanMakeRoom > 0 && bt.BuildingState == g_emBuildingState.WaitMats) {
						ThingMgr.Instance.RemoveThing (bt, false);
					}
				}
			}
			BuildingThing t = ThingMgr.Instance.AddBuildingThing (key, def.Name, map, StuffDef == null ? null : StuffDef.Name, 
				dir, XiaWorld.Fight.g_emFightCamp.Player, MoveBuilding);
			// With QuickBuild on, a virtual building thing is removed right after being added, and
			// doors call ShowRoof.
			if (def.Building.IsVirtualBuilding > 0 && GameMain.Instance.QuickBuild) {
				ThingMgr.Instance.RemoveThing (t, false);
			}
			if (def.Building.IsDoor > 0 && GameMain.Instance.QuickBuild) {
				t.ShowRoof ();
			}   

			// For a move, the old building waits to move to t; an item also gets a command
			// carrying t.ID. The mode then returns to Select, so a move places only once.
			if (MoveBuildingItem != null) {
				MoveBuilding.WaitMove (t, true);
				MoveBuildingItem.AddCommand ("MoveBuilding", t.ID);
				UILogicMgr.Instance.ChangeMode (g_emUILogicMode.Select);
			} else if (MoveBuilding != null) {
				MoveBuilding.WaitMove (t, false);					
				
				UILogicMgr.Instance.ChangeMode (g_emUILogicMode.Select);
			}
		}

		/// <summary>
		/// Each call recomputes the line or rectangle from beginkey and redraws tiles only for
		/// valid cells, using the same colour rules as OnModeStep. Dragging from (2,3) to (5,4)
		/// shows the tip "4x2".
		/// </summary>
		public override void OnDraging (Vector3 pos, int key, int bnt)
		{
			if (bnt != 0) {
				return;
			}
			if (buildmode == g_emSelectMode.Single) {
				return;
			}
			if (!isdraging) {
				return;
			}
			if (key <= 0) {
				return;
			}
			int[] begin, end;
			begin = GridMgr.Inst.Key2P (beginkey);
			end = GridMgr.Inst.Key2P (key);
			List<int> allkey = new List<int> ();
			if (buildmode == g_emSelectMode.Line) {
				allkey = GridMgr.Inst.GetLinearGrid (begin [0], begin [1], end [0], end [1]);
			} else {
				allkey = GridMgr.Inst.GetRectGrid (begin [0], begin [1], end [0], end [1]);
			}
			Wnd_TipMouse.Instance.Show (string.Format ("{0}x{1}", Mathf.Abs (begin [0] - end [0]) + 1, Mathf.Abs (begin [1] - end [1]) + 1));
			MapRender.Instance.CleanTileData (g_emTileMapType.BuildingUI);
			for (int i = 0; i < allkey.Count; i++) {
				int k = allkey [i];
				if (!map.CheckKeyVaild (k)) {
					continue;
				}
				if (CheckThing (k) <= 0) {
					continue;
				} else {
					int rkey = k;
					if (def.Building.IsRoof > 0) {
						rkey = GridMgr.Inst.GetGrid (k, g_emGridDir.Up, false);
					}
					Color kcolor = def.Color;
					int tileID = def.TileID;
					if (def.Building.IsFloor > 0) {
						tileID = TerrainMgr.Instance.GetTerraniDef (def.Building.FloorDefName).TiledID;
					}
					if ((StuffDef != null && def.Building.BeMade.InheritStuffTileID != 0 || def.Building.IsFloor > 0) && StuffDef.Item.BeMaterial != null) {
						kcolor = StuffDef.Item.BeMaterial.ColorWhenBeMain;
						if (def.Building.IsFloor > 0) {
							kcolor = StuffDef.Item.BeMaterial.ColorWhenBeFloor;
						}
						if (def.Building.IsRoof > 0) {
							kcolor = StuffDef.Item.BeMaterial.ColorWhenBeRoof;
						}
						if (def.Building.NoColour > 0) {
							kcolor = Color.white;
						}
					}
					MapRender.Instance.SetTileData (g_emTileMapType.BuildingUI, 
						rkey, 0,
						tileID);
					MapRender.Instance.SetTileColor (g_emTileMapType.BuildingUI,
						rkey ,0,
						kcolor);
				}
			}
			DragingLast = key;
		}

		public override void OnDragEnd (Vector3 pos, int key, int bnt)
		{
			// The tip hides even when no drag ran. isdraging and the tiles are cleared before the
			// UI test, so a release over UI builds nothing.
			if (Wnd_TipMouse.Instance != null) {
				Wnd_TipMouse.Instance.Hide ();
			}
			if (!isdraging) {
				return;
			}
			isdraging = false;
			MapRender.Instance.CleanTileData (g_emTileMapType.BuildingUI);
			if (fz.Stage.isTouchOnUI) {
				return;
			}
			if (key <= 0) {
				return;
			}
			int[] begin, end;
			begin = GridMgr.Inst.Key2P (beginkey);
			end = GridMgr.Inst.Key2P (key);
			List<int> allkey = new List<int> ();
			if (buildmode == g_emSelectMode.Line) {
				allkey = GridMgr.Inst.GetLinearGrid (begin [0], begin [1], end [0], end [1]);
			} else {
				allkey = GridMgr.Inst.GetRectGrid (begin [0], begin [1], end [0], end [1]);
			}
			// Cells are placed in order with validity rechecked each time, so earlier placements
			// affect later cells. A move stops after its first placement.
			for (int i = 0; i < allkey.Count; i++) {
				int k = allkey [i];
				if (!map.CheckKeyVaild (k)) {
					continue;
				}
				if (CheckThing (k) > 0) {
					Apply2Thing (k, true);
					if (MoveBuilding != null || MoveBuildingItem != null) {
						break;
					}
				}
			}
		}
       
	}



}
