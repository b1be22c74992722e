// Stand-in for the FoW fog-of-war asset's drawer: keeps which cells are out of the dark, and saves and loads them
// as pairs of cell coordinates (x0, y0, x1, y1, ...).
using System.Collections.Generic;
using UnityEngine;

namespace FoW
{
	public class FogOfWarDrawer
	{
		readonly HashSet<(int x, int y)> unfogged = new HashSet<(int x, int y)>();

		// True when the cell was fogged until now.
		internal bool Unfog(int x, int y)
		{
			return unfogged.Add((x, y));
		}

		internal void Fog(int x, int y)
		{
			unfogged.Remove((x, y));
		}

		internal bool IsUnfogged(int x, int y)
		{
			return unfogged.Contains((x, y));
		}

		public int[] GetSaveData()
		{
			List<int> data = new List<int>();
			foreach ((int x, int y) cell in unfogged)
			{
				data.Add(cell.x);
				data.Add(cell.y);
			}
			return data.ToArray();
		}

		// The saved fog replaces what there is.
		public void Load(int[] data)
		{
			unfogged.Clear();
			LoadSaveData(data);
		}

		// The saved fog is added to what has been unfogged since.
		public void LoadSaveData(int[] data)
		{
			if (data == null)
				return;
			for (int i = 0; i + 1 < data.Length; i += 2)
				Unfog(data[i], data[i + 1]);
		}
	}
}
