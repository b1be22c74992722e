// Stand-in for Super Tilemap Editor's CreativeSpore.SuperTilemapEditor.BrushUtil: the cell a tile map's local
// position falls in.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	public static class BrushUtil
	{
		public static int GetGridX(Vector2 localPos, Vector2 cellSize)
		{
			return Mathf.FloorToInt(localPos.x / cellSize.x);
		}

		public static int GetGridY(Vector2 localPos, Vector2 cellSize)
		{
			return Mathf.FloorToInt(localPos.y / cellSize.y);
		}
	}
}
