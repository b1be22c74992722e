// Stand-in for Super Tilemap Editor's CreativeSpore.SuperTilemapEditor.TilemapGroup: the tile maps of one scene
// object, in order.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	public class TilemapGroup : MonoBehaviour
	{
		public List<Tilemap> Tilemaps { get; } = new List<Tilemap>();
	}
}
