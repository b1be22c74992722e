/*
 * Lets the player paint zones of one kind (storage, plant, disciple plant or Tang) onto the map.
 * Entering the mode reads the command type, which picks a tile id and an area name, shows the
 * areas with that name, and may turn on a grid mask that follows the cursor. During a drag the
 * base class checks each grid with CheckThing and passes the accepted ones to Apply2Thing, which
 * adds them to an area. Leaving the mode calls ShowAllArea with null and hides the mask.
 */
using UnityEngine;

namespace XiaWorld
{
	public class UILogicMode_Area : UILogicMode_SelectThingsBase
	{

		private g_emUICommandType cmdtype;

		private Map map;
		private int BeginKey;
		private string AreaName;

		public UILogicMode_Area ()
		{
			Mode = g_emUILogicMode.Area;
		}

		public override void OnModeEnter (params object[] objs)
		{
			base.OnModeEnter (objs);

			map = WorldMgr.Instance.curWorld.map;

			SelectThing = false;

			// The first argument must be a g_emUICommandType, and there is no guard for empty
			// arguments.
			cmdtype = (g_emUICommandType)objs [0];

			switch (cmdtype) {
			case g_emUICommandType.AreaStorage:
				TiledID = -34;
				AreaName = "Storage";
				break;
			case g_emUICommandType.AreaPlant:
				TiledID = -32;
				AreaName = "Plant";
				break;
			case g_emUICommandType.DiscipleAreaPlant:
				TiledID = -38;
				AreaName = "DisciplePlant";
				break;
			case g_emUICommandType.AreaTang:
				TiledID = -10;
				AreaName = "Tang";
				break;
			default:
				GException.G_Assert (false);
				break;
			}

			AreaMgr.Instance.ShowAllArea (AreaName);

			// The grid mask is shown only when the saved "ShowBuildLine" setting is positive.
			if (GlobleDataMgr.Instance.GetInt ("ShowBuildLine", 0) > 0) {
				MapCamera.Instance.ShowGridMask (true);
			}

		}

		public override void OnModeStep (int key, float dt)
		{
			base.OnModeStep (key, dt);
		
			MapCamera.Instance.SetGridMaskPos (GridMgr.Inst.Grid2Postion (key));
		}

		public override void OnModeLeave ()
		{
			AreaMgr.Instance.ShowAllArea (null);

			base.OnModeLeave ();

			MapCamera.Instance.ShowGridMask (false);
		}

		public override void OnClickMap (Vector3 v, int key, int bnt)
		{
		}

		protected override void Apply2Thing (int key, Thing t)
		{
			AreaBase a = null;
			// If an area of another name is found at BeginKey, this grid is skipped and BeginKey
			// moves to it. If no area is found, one is created here and BeginKey moves to it, so
			// the next grids in the drag join it.
			a = AreaMgr.Instance.CheckArea (BeginKey, AreaName);
			if (a != null) {
				if (a.def.Name != AreaName) {
					BeginKey = key;
					return;
				}
			} else {
				a = AreaMgr.Instance.CreateArea (AreaName, key, map);
				BeginKey = key;
				if (a == null) {
					return;
				}
			}
			a.AddGrid (key);
		}

		public override void OnDragBegin (Vector3 pos, int key, int bnt)
		{
			// Only button 0 with a nonzero key starts a drag. BeginKey is set before the base call
			// so that Apply2Thing sees the start grid.
			if (bnt != 0 || key == 0) {
				return;
			}
			BeginKey = key;
			base.OnDragBegin (pos, key, bnt);

		}


		protected override void OnApplyFinish (bool did)
		{
			AreaMgr.Instance.ShowAllArea (AreaName);
			switch (AreaName) {
			case "Storage":
				UILogicMgr.Instance.ShowMiniHelp (17);
				break;
			case "Plant":
				UILogicMgr.Instance.ShowMiniHelp (16);
				break;
			}
		}

		protected override bool CheckThing (int key, Thing t)
		{
			TerrainDef td = map.Terrain.GetTerrain (key);
			if (td == null) {
				return false;
			}
			
			AreaTypeDef areatype = AreaMgr.Instance.GetDef (AreaName);
			// Grids that already hold an area of this type are rejected.
			if (AreaMgr.Instance.CheckType (key, areatype.AreaType)) {
				return false;
			}
			switch (cmdtype) {
			case g_emUICommandType.AreaStorage:
			case g_emUICommandType.DiscipleAreaPlant:
				if (!map.CheckGridWalkAble (key, false)) {
					return false;
				}
				if (map.Things.GetThingAtGrid (key, g_emThingType.Building) != null) {
					return false;
				}					
				break;
			case g_emUICommandType.AreaPlant:
				if (!map.CheckGridWalkAble (key, false)) {
					return false;
				}
				if (td.Fertility <= 0) {
					return false;
				}
				if (map.Things.GetThingAtGrid (key, g_emThingType.Building) != null) {
					return false;
				}
				break;
			case g_emUICommandType.AreaTang:
				// Tang areas need only a valid key, and ignore walkability and buildings.
				if (!GridMgr.Inst.KeyVaild (key)) {
					return false;
				}
				break;
			default:
				GException.G_Assert (false);
				break;
			}

			return true;
		}

		protected override g_emThingType GetThingType ()
		{
			return g_emThingType.Plant;
		}


	}
}
