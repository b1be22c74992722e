// Stand-in for Super Tilemap Editor's CreativeSpore.SuperTilemapEditor.Tilemap (a tile map asset): keeps the tile
// data and colours set on each cell; nothing is drawn. A cell's tile data packs the tile id (bits 0-15), the brush
// id (bits 16-27) and the eTileFlags; Empty is a cell with no tile.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	public class Tilemap : MonoBehaviour
	{
		public const uint Empty = 0xFFFFFFFF;

		readonly Dictionary<(int x, int y), uint> tiles = new Dictionary<(int x, int y), uint>();
		readonly Dictionary<(int x, int y), Color> colors = new Dictionary<(int x, int y), Color>();

		public Material Material { get; set; }

		public Vector2 CellSize = Vector2.one;

		public bool IsVisible { get; set; } = true;

		// The row count the renderer sorts the cells' depth by.
		public int SortMapY { get; set; }

		public uint GetTileData(int x, int y)
		{
			return tiles.TryGetValue((x, y), out uint data) ? data : Empty;
		}

		public void SetTileData(int x, int y, uint tileData)
		{
			if (tileData == Empty)
				tiles.Remove((x, y));
			else
				tiles[(x, y)] = tileData;
		}

		public void SetTileData(int x, int y, int tileId, int brushId, eTileFlags flags)
		{
			SetTileData(x, y, (uint)(tileId & 0xFFFF) | (uint)(brushId & 0xFFF) << 16 | (uint)flags);
		}

		public void SetTileColor(int x, int y, Color color)
		{
			colors[(x, y)] = color;
		}

		public void Erase(int x, int y)
		{
			tiles.Remove((x, y));
		}

		public void ClearMap()
		{
			tiles.Clear();
			colors.Clear();
		}

		// Rebuilds the map's mesh from the cells: the stand-in draws nothing, the cells are already kept.
		public void UpdateMesh()
		{
		}
	}
}
