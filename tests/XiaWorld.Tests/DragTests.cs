using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// Dragging on the map as the player does: a held button moved over the map (the host's input), handed by the
	// event system to the world layer and on to the mode the player chose.
	public class DragTests
	{
		// The first of five free walkable cells in a row near the first disciple.
		private static int FreeRowNear(Npc npc)
		{
			Map map = World.Instance.map;
			int[] p = GridMgr.Inst.Key2P(npc.Key);
			// This scans a 20 by 20 square around him, and the row runs from x to x + 4 on one y.
			for (int y = p[1] - 10; y < p[1] + 10; y++)
				for (int x = p[0] - 10; x < p[0] + 10; x++)
				{
					if (Enumerable.Range(0, 5).Select(i => GridMgr.Inst.P2Key(x + i, y)).All(k =>
					{
						List<Thing> things = map.Things.GetThingsAtGrid(k);
						// A cell must not be his own, and must be walkable, empty and lit.
						return k != npc.Key && map.CheckGridWalkAble(k) && (things == null || things.Count == 0) && !map.IsInDark(k);
					}))
						return GridMgr.Inst.P2Key(x, y);
				}
			Assert.Fail("no free row");
			// Never reached, since Assert.Fail throws.
			return 0;
		}

		[Fact]
		public void WallDraggedAlongFiveCellsLaysFiveBlueprints()
		{
			Game.NewGame();
			int first = FreeRowNear(World.Instance.map.Things.GetPlayerActiveNpcs()[0]);
			int[] p = GridMgr.Inst.Key2P(first);
			Game.ChooseBuilding("Building_Wall");
			// the left button held down on the first cell and moved, a cell a frame, to the fifth: the size label follows
			Host.SetMouse(new Vector3(p[0], p[1], 0f));
			Host.Frame();
			Host.PressButton(0);
			Host.Frame();
			for (int i = 1; i <= 4; i++)
			{
				Host.SetMouse(new Vector3(p[0] + i, p[1], 0f));
				Host.Frame();
			}
			// The last move is nudged 0.01 into the fifth cell, off its corner.
			Host.SetMouse(new Vector3(p[0] + 4.01f, p[1] + 0.01f, 0f));
			Host.Frame();
			// The label reads width by height, so five cells in a row give 5x1.
			Assert.Contains("Window Wnd_TipMouse (Tip_Mouse) \"5x1\"", UITest.Dump());
			Host.ReleaseButton(0);
			Host.Frame();
			Assert.False(Wnd_TipMouse.Instance.isShowing);
			for (int i = 0; i < 5; i++)
			{
				BuildingThing wall = World.Instance.map.Things.GetThingAtGrid(GridMgr.Inst.P2Key(p[0] + i, p[1]), g_emThingType.Building) as BuildingThing;
				Assert.NotNull(wall);
				Assert.Equal("Building_Wall", wall.def.Name);
				// A state below Working means a blueprint, not yet built.
				Assert.True(wall.BuildingState < g_emBuildingState.Working);
			}
			// The drag stops at five cells, so the sixth stays empty.
			Assert.Null(World.Instance.map.Things.GetThingAtGrid(GridMgr.Inst.P2Key(p[0] + 5, p[1]), g_emThingType.Building));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WheelZoomsTheMapAndMiddleButtonDragPansIt()
		{
			Game.NewGame();
			Camera camera = MapCamera.Instance.MainCamera;
			float size = camera.orthographicSize;
			// the wheel turned toward the player over the middle of the map zooms out
			Program.ScrollMap(new Vector3(64f, 64f, 0f), -4f);
			// A wheel of -4 adds 2 to the size, clamped to 6..20: 10 becomes 12 and 19 becomes 20.
			// At 20 or above, the next check fails.
			Assert.Equal(Mathf.Clamp(size + 2f, 6f, 20f), camera.orthographicSize);
			Assert.True(camera.orthographicSize > size);
			// the map follows the middle button dragged to the right: the camera goes left
			float x = MapCamera.Instance.transform.position.x;
			// Button 2 is the middle button. A drag of four units must move the camera more than
			// four to the left.
			Program.DragMap(new Vector3(64f, 64f, 0f), new Vector3(68f, 64f, 0f), 2);
			Assert.True(MapCamera.Instance.transform.position.x < x - 4f, x + " " + MapCamera.Instance.transform.position);
			Assert.Empty(Host.Exceptions);
		}
	}
}
