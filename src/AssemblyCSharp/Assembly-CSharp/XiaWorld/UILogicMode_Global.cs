/*
 * Global input handling for the map view: camera panning, zoom and drag, hover tooltips, and
 * keyboard shortcuts for commands, windows, saving, game speed and hotkey groups. OnUpdate runs
 * once per frame with the key and delta it is given, and does nearly all the work. The drag
 * callbacks share the drag start point stored by OnDragBegin. SelectNpc keeps its position in the
 * NPC list between calls in lastindex. While TeachExMgr locks input, map clicks, panning,
 * dragging, zooming and every step of OnUpdate after the panning check are skipped.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace XiaWorld
{
	public class UILogicMode_Global : UILogicModeBase
	{
		/// <summary>
		/// Map position where the current button-2 drag began; OnDraging measures every offset from
		/// it.
		/// </summary>
		private Vector3 dragbegin;
		private bool isdraging;
		/// <summary>
		/// Index of the NPC last chosen by SelectNpc; it starts at -1 so the first press picks
		/// index 0.
		/// </summary>
		private int lastindex = -1;
		private int lastkey = -1;
		public UILogicMode_Global()
		{
		}
		/// <summary>
		/// On button index 1, clears the selection if Select mode is active, otherwise switches to
		/// Select mode.
		/// </summary>
		public override void OnClickMap(Vector3 v, int k, int bnt)
		{
			if (bnt == 1 && !TeachExMgr.Instance.IsLockInput)
			{
				if (UILogicMgr.Instance.GetCurMode().Mode == g_emUILogicMode.Select)
				{
					Wnd_GameMain.Instance.CancelSelect();
					UILogicMode_Select.Instance.ClearSelect();
				}
				else
				{
					UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select, null, false, new object[0]);
				}
			}
		}
		public override void OnDestroy()
		{
		}
		/// <summary>
		/// Cycles through the player's active NPCs and selects the next one. The loop body always
		/// breaks after one pass, so it acts as a guard against an empty list, which leaves
		/// lastindex unchanged. The index wraps to 0 when it reaches or passes the count, which
		/// also covers a list that shrank since the last call: with 3 NPCs and lastindex 2, the
		/// next pick is index 0.
		/// </summary>
		private void SelectNpc()
		{
			System.Collections.Generic.List<Npc> playerActiveNpcs = World.Instance.map.Things.GetPlayerActiveNpcs();
			if (playerActiveNpcs != null)
			{
				int i = 0;
				while (i < playerActiveNpcs.Count)
				{
					this.lastindex++;
					if (this.lastindex >= playerActiveNpcs.Count)
					{
						this.lastindex = 0;
					}
					Npc thing = playerActiveNpcs[this.lastindex];
					UILogicMode_Select.Instance.SelectThing(thing);
					break;
				}
			}
		}
		/// <summary>
		/// Only button index 2 starts a camera drag.
		/// </summary>
		public override void OnDragBegin(Vector3 pos, int key, int bnt)
		{
			if (bnt != 2)
			{
				return;
			}
			this.isdraging = true;
			this.dragbegin = pos;
		}
		public override void OnUpdate(int key, float dt)
		{
			if (!TeachExMgr.Instance.IsLockInput)
			{
				// Returns at once while input is locked, so the tooltip and shortcut handling
				// below is skipped as well.
				MapRender.Instance.MouseLight.transform.position = UI_WorldLayer.Instance.MousePostion;
				float num = 0f;
				float num2 = 0f;
				if (Input.GetKey(KeyCode.W))
				{
					num2 += 1f;
				}
				if (Input.GetKey(KeyCode.S))
				{
					num2 -= 1f;
				}
				if (Input.GetKey(KeyCode.A))
				{
					num -= 1f;
				}
				if (Input.GetKey(KeyCode.D))
				{
					num += 1f;
				}
				// Edge scrolling: the cursor within 10 pixels of an edge, or up to 10 beyond it,
				// adds one more unit of pan. With W held and the cursor at the top edge, the
				// vertical pan is 2.
				Vector3 mousePosition = Input.mousePosition;
				if (mousePosition.x < 10f && mousePosition.x >= -10f)
				{
					num -= 1f;
				}
				else if (mousePosition.x > (float)(Screen.width - 10) && mousePosition.x <= (float)(Screen.width + 10))
				{
					num += 1f;
				}
				if (mousePosition.y < 10f && mousePosition.y >= -10f)
				{
					num2 -= 1f;
				}
				else if (mousePosition.y > (float)(Screen.height - ((!Screen.fullScreen) ? 10 : 15)) && mousePosition.y <= (float)(Screen.height + 10))
				{
					num2 += 1f;
				}
				// Pan speed is 20 units per unit of dt, divided by Time.timeScale and scaled by
				// zoom. Mathf.Lerp clamps its t value, so orthographicSize 6 gives a factor of
				// 0.5, 13 gives 0.75, and 20 or more gives 1.
				MapCamera.Instance.transform.position = MapCamera.Instance.transform.position + new Vector3(num, num2, 0f) * 20f * dt / Time.timeScale * Mathf.Lerp(0.5f, 1f, (MapCamera.Instance.MainCamera.orthographicSize - 6f) / 14f);
			}
			else
			{
				return;
			}
			// Hover tooltip priority: a puppet or zombie NPC under the cursor, then a building, an
			// item and a plant at the grid cell. Hidden things are skipped, and nothing is shown
			// over dark cells or UI.
			if (!Stage.isTouchOnUI)
			{
				key = UI_WorldLayer.Instance.MouseGridKey;
				if (GridMgr.Inst.KeyVaild(key) && !World.Instance.map.IsInDark(key, true))
				{
					// Physics hit test at the mouse's world position on layer mask 1024; any other
					// NPC found there is dropped so the grid lookups run instead.
					Collider2D collider2D = Physics2D.OverlapPoint(UI_WorldLayer.Instance.MousePostion, 1024);
					Npc npc = null;
					if (collider2D != null)
					{
						npc = collider2D.GetComponentInParent<NpcView>().npc;
						if (npc != null && !npc.IsPuppet && !npc.IsZombie)
						{
							npc = null;
						}
					}
					if (npc != null)
					{
						Wnd_TipPopPanel.Instance.ShowOrUpdate(new object[]
						{
							npc
						});
					}
					else
					{
						Thing thingAtGrid = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Building);
						if (thingAtGrid != null && !thingAtGrid.IsHide)
						{
							Wnd_TipPopPanel.Instance.ShowOrUpdate(new object[]
							{
								thingAtGrid
							});
						}
						else
						{
							Thing thingAtGrid2 = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Item);
							if (thingAtGrid2 != null && !thingAtGrid2.IsHide)
							{
								Wnd_TipPopPanel.Instance.ShowOrUpdate(new object[]
								{
									thingAtGrid2
								});
							}
							else
							{
								Thing thingAtGrid3 = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Plant);
								if (thingAtGrid3 != null && !thingAtGrid3.IsHide)
								{
									Wnd_TipPopPanel.Instance.ShowOrUpdate(new object[]
									{
										thingAtGrid3
									});
								}
							}
						}
					}
				}
			}
			if (!GameMain.Instance.TeachMode)
			{
				// Escape closes the top window if it has a close button. Otherwise, in Select
				// mode, it opens the main menu when nothing is selected and no popup is open, and
				// clears the selection when something is.
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					Window topWindow = GRoot.inst.GetTopWindow();
					if (topWindow != null && topWindow.closeButton != null)
					{
						topWindow.Hide();
					}
					else if (UILogicMgr.Instance.GetCurMode().Mode == g_emUILogicMode.Select)
					{
						if (UILogicMode_Select.Instance.CurSelectArea == null && UILogicMode_Select.Instance.CurSelectThing == null && !GRoot.inst.hasAnyPopup)
						{
							Wnd_GameMain.Instance.ShowMainMenu();
						}
						else
						{
							Wnd_GameMain.Instance.CancelSelect();
							UILogicMode_Select.Instance.ClearSelect();
						}
					}
					else
					{
						UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select, null, false, new object[0]);
					}
				}
			}
			// Shortcuts are ignored while a text field has focus, so typing does not trigger
			// commands.
			if (Stage.inst.focus != null && Stage.inst.focus is InputTextField)
			{
				return;
			}
			// Left Ctrl combinations pick map commands or modes. Only one branch of this chain
			// runs per frame, so the digit check happens only when none of the letter keys was
			// pressed.
			if (Input.GetKey(KeyCode.LeftControl))
			{
				if (Input.GetKeyDown(KeyCode.D))
				{
					Wnd_GameMain.Instance.SelectCMD("CancelCMD");
				}
				else if (Input.GetKeyDown(KeyCode.F))
				{
					Wnd_GameMain.Instance.SelectCMD("Explore");
				}
				else if (Input.GetKeyDown(KeyCode.C))
				{
					Wnd_GameMain.Instance.SelectCMD("Dismantle");
				}
				else if (Input.GetKeyDown(KeyCode.G))
				{
					Wnd_GameMain.Instance.SelectCMD("Harvest");
				}
				else if (Input.GetKeyDown(KeyCode.X))
				{
					Wnd_GameMain.Instance.SelectCMD("Log");
				}
				else if (Input.GetKeyDown(KeyCode.T))
				{
					Wnd_GameMain.Instance.SelectCMD("Mine");
				}
				else if (Input.GetKeyDown(KeyCode.E))
				{
					Wnd_GameMain.Instance.SelectCMD("Cutoff");
				}
				else if (Input.GetKeyDown(KeyCode.Y))
				{
					Wnd_GameMain.Instance.SelectCMD("Melting");
				}
				else if (Input.GetKeyDown(KeyCode.H))
				{
					Wnd_GameMain.Instance.SelectCMD("Hunting");
				}
				else if (Input.GetKeyDown(KeyCode.U))
				{
					UIMainMenuListDef_Data uIMainMenuListDef_Data = new UIMainMenuListDef_Data();
					uIMainMenuListDef_Data.Icon = "res/Sprs/ui/icon_dismantle1a";
					// The command type is parsed from its enum name and passed with an icon to
					// Command mode.
					UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, uIMainMenuListDef_Data, false, new object[]
					{
						(g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), "RemoveFloor")
					});
				}
				else if (Input.GetKeyDown(KeyCode.V))
				{
					UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, null, false, new object[0]);
				}
				else if (UILogicMode_Select.Instance.CurSelectThing != null)
				{
					for (KeyCode keyCode = KeyCode.Alpha0; keyCode <= KeyCode.Alpha9; keyCode++)
					{
						if (Input.GetKeyDown(keyCode))
						{
							if (UILogicMode_Select.Instance.SelectThings.Count > 1)
							{
								// Unity's KeyCode.Alpha0 is 48, so Ctrl+3 assigns hotkey group 3.
								// It assigns the whole selection when more than one thing is
								// selected, otherwise the single current thing.
								ThingMgr.Instance.SetHotKey(UILogicMode_Select.Instance.SelectThings, (int)keyCode - 48);
							}
							else if (UILogicMode_Select.Instance.CurSelectThing != null)
							{
								ThingMgr.Instance.SetHotKey(UILogicMode_Select.Instance.CurSelectThing, (int)keyCode - 48);
							}
						}
					}
				}
				// Any key press in this frame raises the HotKey event after the shortcut is
				// handled.
				if (Input.anyKeyDown)
				{
					EventMgr.Instance.EventTrigger(g_emEvent.HotKey, null, new object[0]);
				}
			}
			else
			{
				if ((GameWatch.Instance.Mode == g_emGameMode.Build || (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))) && Input.GetKeyDown(KeyCode.F10))
				{
					UILogicMgr.GetWindow<Wnd_GM>().Show(new object[0]);
				}
				else if (Input.GetKeyDown(KeyCode.F11))
				{
					UILogicMgr.Instance.HideOrShowUI();
				}
				else if (Input.GetKeyDown(KeyCode.F9) && World.Instance.GameMode != g_emGameMode.HardCore)
				{
					Window topWindow2 = GRoot.inst.GetTopWindow();
					if (topWindow2 != null && topWindow2.GetType().Name == "Wnd_StorySelect")
					{
						return;
					}
					MainManager.Instance.DoSave(null);
				}
				else
				{
					// In teach mode the shortcuts below and the HotKey event are skipped; the F10,
					// F11 and F9 keys above still work.
					if (GameMain.Instance.TeachMode)
					{
						return;
					}
					if (Input.GetKeyDown(KeyCode.F1))
					{
						if (Wnd_Help.Instance.isShowing)
						{
							Wnd_Help.Instance.Hide();
						}
						else
						{
							Wnd_Help.Instance.ShowOrUpdate(new object[0]);
						}
					}
					else if (Input.GetKeyDown(KeyCode.T))
					{
						if (Wnd_NpcWork.Instance.isShowing)
						{
							Wnd_NpcWork.Instance.Hide();
						}
						else
						{
							Wnd_NpcWork.Instance.ShowOrUpdate(new object[0]);
						}
					}
					else if (Input.GetKeyDown(KeyCode.G))
					{
						if (Wnd_School.Instance.isShowing)
						{
							Wnd_School.Instance.Hide();
						}
						else
						{
							Wnd_School.Instance.ShowOrUpdate(new object[0]);
						}
					}
					else if (Input.GetKeyDown(KeyCode.M))
					{
						if (Wnd_World.Instance.isShowing)
						{
							Wnd_World.Instance.Hide();
						}
						else
						{
							Wnd_World.Instance.ShowOrUpdate(new object[0]);
						}
					}
					else if (Input.GetKeyDown(KeyCode.Space))
					{
						// Space toggles between paused and running.
						if (MainManager.Instance.Runing)
						{
							MainManager.Instance.Pause(false);
						}
						else
						{
							MainManager.Instance.Play(0f, false);
						}
					}
					else if (Input.GetKeyDown(KeyCode.Tab) && !GRoot.inst.hasModalWindow)
					{
						this.SelectNpc();
					}
					else if (Input.GetKeyDown(KeyCode.Q))
					{
						Wnd_GameMain.Instance.SpeedP();
					}
					else if (Input.GetKeyDown(KeyCode.E))
					{
						Wnd_GameMain.Instance.SpeedN();
					}
					else if (Input.GetKeyDown(KeyCode.B))
					{
						Wnd_GameMain.Instance.OpenBuild();
					}
					else if (!GRoot.inst.hasModalWindow)
					{
						// Plain digit keys jump to the things stored in the matching hotkey group,
						// unless a modal window is open.
						for (KeyCode keyCode = KeyCode.Alpha0; keyCode <= KeyCode.Alpha9; keyCode++)
						{
							if (Input.GetKeyDown(keyCode))
							{
								ThingMgr.Instance.Jump2HotKey((int)keyCode - 48);
							}
						}
					}
				}
				if (Input.anyKeyDown)
				{
					EventMgr.Instance.EventTrigger(g_emEvent.HotKey, null, new object[0]);
				}
			}
		}
		public override void OnDraging(Vector3 pos, int key, int bnt)
		{
			if (bnt != 2)
			{
				return;
			}
			// The offset is taken from the drag start, not the previous frame, and is inverted and
			// scaled. Dragging 2 units right moves the look target 3 units left of the camera's
			// current position. LockAtThing(null) stops the camera following a thing.
			Vector3 b = (pos - this.dragbegin) * -1.5f;
			if (!TeachExMgr.Instance.IsLockInput)
			{
				MapCamera.Instance.LookPos(MapCamera.Instance.transform.position + b);
				MapCamera.Instance.LockAtThing(null);
			}
		}
		public override void OnDragEnd(Vector3 pos, int key, int bnt)
		{
			this.isdraging = false;
		}
		public override void OnScroll(Vector2 offset)
		{
			if (TeachExMgr.Instance.IsLockInput)
			{
				return;
			}
			// Scrolling up shrinks orthographicSize, zooming in, by 0.5 per unit, clamped to 6–20;
			// size 10 with offset.y 2 becomes 9.
			MapCamera.Instance.MainCamera.orthographicSize = Mathf.Clamp(MapCamera.Instance.MainCamera.orthographicSize - offset.y * 0.5f, 6f, 20f);
		}
		public override void OnModeLeave()
		{
			base.OnModeLeave();
		}
		public override void OnModeEnter(params object[] objs)
		{
		}
	}
}
