// Stand-in for the FoW fog-of-war asset's FoW.FogOfWar: the map's fog, kept as the set of grid cells that are out
// of the dark (cell x, y is world position x..x+1, y..y+1; a grid key is x + y * mapResolution). Cells are unfogged
// by Unfog and by the light of the enabled FogOfWarUnits, stepped on the frame loop; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace FoW
{
	public class FogOfWar : MonoBehaviour
	{
		public static FogOfWar current { get; private set; }

		// The side of the map in cells, which grid keys count in.
		public int mapResolution;

		public FogOfWarDrawer Drawer { get; } = new FogOfWarDrawer();

		void Awake()
		{
			current = this;
		}

		void OnDestroy()
		{
			if (current == this)
				current = null;
		}

		void Update()
		{
			foreach (FogOfWarUnit unit in FogOfWarUnit.units)
			{
				if (!unit.enabled || !unit.gameObject.activeInHierarchy)
					continue;
				if (unit.Once)
				{
					if (unit.Drawed <= 0)
						continue;
					unit.Drawed = 0;
				}
				Light(unit);
			}
		}

		void Light(FogOfWarUnit unit)
		{
			Vector3 pos = unit.transform.position;
			int cx = Mathf.FloorToInt(pos.x), cy = Mathf.FloorToInt(pos.y);
			int r = Mathf.CeilToInt(unit.radius);
			for (int x = cx - r; x <= cx + r; x++)
			{
				for (int y = cy - r; y <= cy + r; y++)
				{
					if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= unit.radius * unit.radius && Drawer.Unfog(x, y))
						unit.lit.Add((x, y));
				}
			}
		}

		public void Unfog(int x, int y)
		{
			Drawer.Unfog(x, y);
		}

		// 0 where the cell is out of the dark, 255 where it is fogged.
		public byte GetFogValue(Vector3 pos)
		{
			return Drawer.IsUnfogged(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y)) ? (byte)0 : (byte)255;
		}

		public bool IsInDrak(Vector3 pos)
		{
			return GetFogValue(pos) == 255;
		}

		public bool IsInDrak(int key)
		{
			return !Drawer.IsUnfogged(key % mapResolution, key / mapResolution);
		}

		// The units whose light reaches pos.
		public List<FogOfWarUnit> GetNearlyUnit(Vector3 pos)
		{
			List<FogOfWarUnit> list = new List<FogOfWarUnit>();
			foreach (FogOfWarUnit unit in FogOfWarUnit.units)
			{
				if (Vector2.Distance(unit.transform.position, pos) <= unit.radius)
					list.Add(unit);
			}
			return list;
		}

		// Takes back the light of the unit: the cells it unfogged are fogged again.
		public void CleanLightSharp(FogOfWarUnit unit)
		{
			foreach ((int x, int y) cell in unit.lit)
				Drawer.Fog(cell.x, cell.y);
			unit.lit.Clear();
		}
	}
}
