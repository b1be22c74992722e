/*
 * Opens the GM window from the main window's button, spawns wood from its item list and checks
 * that the count on the ground grows by one full stack, then turns the debug overlay on over a map
 * cell.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// The GM window (the main window's Test button, F10 in the sandbox) and the debug overlay.
	public class GmTests
	{
		[Fact]
		public void TestButtonOpensTheGmMenuWhoseItemDropsOnTheMapAndTheDebugOverlayRuns()
		{
			Game.NewGame();
			Game.CloseOpeningNotes();
			// Exceptions raised while starting are cleared so only the steps below are checked.
			Host.Exceptions.Clear();

			Game.Click("Wnd_GameMain/TopMenu/Test");
			Assert.True(Wnd_GM.Instance.isShowing);
			Assert.Equal("刷道具", Wnd_GM.Instance.UIInfo.m_n53.GetChildAt(0).asButton.title);
			GList items = Wnd_GM.Instance.UIInfo.m_n54;
			// Item definitions whose names end in Base are not listed.
			Assert.Equal(ThingMgr.Instance.m_mapThingDefs[(int)g_emThingType.Item].Keys.Count(n => !n.EndsWith("Base")), items.numChildren);
			int wood = Enumerable.Range(0, items.numChildren).First(i => items.GetChildAt(i).asButton.title == "Item_Wood");
			int before = ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.def.Name == "Item_Wood" && t.AtG).Sum(t => ((ItemThing)t).Count);
			Game.Click("Wnd_GM/n54/" + wood);
			// Each click drops MaxStack units of the item on the ground.
			Assert.Equal(before + ThingMgr.Instance.GetDef(g_emThingType.Item, "Item_Wood").MaxStack,
				ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.def.Name == "Item_Wood" && t.AtG).Sum(t => ((ItemThing)t).Count));

			// the overlay over a grid of the map, each frame
			GameMain.Instance.ShowDebug = true;
			int[] p = GridMgr.Inst.Key2P(World.Instance.map.BornCenter);
			// The +0.5 puts the mouse at the centre of the birth cell.
			Host.SetMouse(new Vector3(p[0] + 0.5f, p[1] + 0.5f, 0));
			Game.RunUntil(() => false, 5);
			Assert.Empty(Host.Exceptions);
		}
	}
}
