// Stand-in for Super Tilemap Editor's CreativeSpore.SuperTilemapEditor.eTileFlags: how a tile is turned, in the
// top bits of a cell's tile data.
namespace CreativeSpore.SuperTilemapEditor
{
	public enum eTileFlags : uint
	{
		None = 0,
		Rotate90 = 1u << 29,
		FlipX = 1u << 31
	}
}
