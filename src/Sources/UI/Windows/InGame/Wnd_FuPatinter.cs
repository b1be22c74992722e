/*
 * Runs a modal drawing window in which the player paints on a shared paint panel and the result is
 * reported through a callback given to Show. Show stores the callback and optional npc, then
 * OnShowUpdate pauses the game, clears the canvas and fills the list with a blank entry plus the
 * usable spells. Picking an entry loads that spell's template onto the paint material. The confirm
 * button scores the drawing against spell samples and calls back. OnHide deactivates the panel and
 * resumes play only if this window paused it.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_FuPatinter : Window
{
	private UI_WindowPainter UIInfo;

	private string SelectName;

	/// <summary>
	/// Receives the spell name or null, a score, the 32-sample texture or null, and a flag that is
	/// true when no spell was chosen in the list or the drawing matched none.
	/// </summary>
	private Action<string, float, Texture2D, bool> CallBack;

	private Npc npc;

	/// <summary>
	/// Makes pausing and resuming happen once per show and hide, so repeated ShowOrUpdate calls
	/// never pause twice.
	/// </summary>
	private bool pause;

	/// <summary>
	/// Set from the first argument of OnShowUpdate; when true, confirm only saves the painting and
	/// keeps the window open.
	/// </summary>
	private bool drawSave;
	public static Wnd_FuPatinter Instance => UILogicMgr.GetWindow<Wnd_FuPatinter>();

	protected override void OnInit()
	{
		UIInfo = UI_WindowPainter.CreateInstance();
		base.contentPane = UIInfo;
		base.closeButton = UIInfo.m_frame.m_n5;
		UIInfo.m_n25.onClickItem.Add(OnSelectGong);
		UIInfo.m_n62.onClick.Add(QuickP);
		UIInfo.m_n51.onClick.Add(delegate
		{
			if (drawSave)
			{
				MapRender.Instance.PaintPanel.Save();
			}
			else
			{
				RenderTexture paintMainTexture = MapRender.Instance.PaintPanel.GetPaintMainTexture("Painter");
				Texture2D simple = CompareTexture.GetSimple(paintMainTexture, 32);
				if (!string.IsNullOrEmpty(SelectName))
				{
					// A chosen spell needs a score of at least 0.45; a chosen spell below that
					// skips the guessing step and falls to the key path with a null name.
					float num = CompareTexture.Compare(simple, PracticeMgr.Instance.GetSpellSimple(SelectName));
					Debug.Log(num);
					if (num >= 0.45f)
					{
						if (CallBack != null)
						{
							CallBack(SelectName, num, simple, arg4: false);
						}
						Hide();
						return;
					}
				}
				if (string.IsNullOrEmpty(SelectName))
				{
					SelectName = CheckNearly(simple);
					if (!string.IsNullOrEmpty(SelectName))
					{
						float obj = CompareTexture.Compare(simple, PracticeMgr.Instance.GetSpellSimple(SelectName));
						if (CallBack != null)
						{
							CallBack(SelectName, obj, simple, arg4: true);
						}
						Hide();
						return;
					}
				}
				// Unmatched drawings report an 8-sample key as the score, with a zero key replaced
				// by World.RandomRange(1, 4).
				int num2 = CompareTexture.GetKey(CompareTexture.GetSimple(paintMainTexture, 8));
				if (CallBack != null)
				{
					if (num2 == 0)
					{
						num2 = World.RandomRange(1, 4);
					}
					CallBack(null, num2, simple, arg4: true);
				}
				Hide();
			}
		});
		UIInfo.m_n56.onClick.Add(delegate
		{
			MapRender.Instance.PaintPanel.ResetPaint();
		});
		base.modal = true;
		GoWrapper gowrapper = new GoWrapper(MapRender.Instance.PaintPanel.gameObject);
		UIInfo.m_Center.asGraph.SetNativeObject(gowrapper);
		Center();
	}

	public static void Show(Action<string, float, Texture2D, bool> cb, Npc n = null)
	{
		Instance.npc = n;
		Instance.CallBack = cb;
		Instance.ShowOrUpdate();
	}

	/// <summary>
	/// Picks the highest-scoring spell with a template, but only above 0.7: scores 0.65, 0.8 and
	/// 0.75 give the 0.8 spell, and all at or below 0.7 give null.
	/// </summary>
	private string CheckNearly(Texture2D tex)
	{
		string result = null;
		float num = 0f;
		foreach (KeyValuePair<string, SpellDef> mapSpellDef in PracticeMgr.Instance.m_mapSpellDefs)
		{
			SpellDef spellDef = PracticeMgr.Instance.GetSpellDef(mapSpellDef.Key);
			if (!string.IsNullOrEmpty(spellDef.Template))
			{
				float num2 = CompareTexture.Compare(tex, PracticeMgr.Instance.GetSpellSimple(mapSpellDef.Key));
				if (num2 > 0.7f && num2 > num)
				{
					num = num2;
					result = mapSpellDef.Key;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The button is ungrayed only for a selected spell with a positive fu value; it reports 95% of
	/// it with no texture, e.g. 0.8 gives 0.76.
	/// </summary>
	private void QuickP()
	{
		if (!UIInfo.m_n62.grayed)
		{
			if (CallBack != null)
			{
				CallBack(SelectName, World.Instance.GetFuValue(SelectName) * 0.95f, null, arg4: false);
			}
			Hide();
		}
	}

	private void OnSelectGong(EventContext context)
	{
		GObject gObject = context.data as GObject;
		string text = (string)gObject.data;
		// Reselecting the same entry is ignored, so the canvas is not wiped.
		if (SelectName != text)
		{
			SelectName = text;
			if (string.IsNullOrEmpty(text))
			{
				MapRender.Instance.PainRender.sharedMaterial.SetTexture("_Temp", null);
				UIInfo.m_n62.grayed = true;
				UIInfo.m_n63.text = null;
			}
			else
			{
				SpellDef spellDef = PracticeMgr.Instance.GetSpellDef(text);
				MapRender.Instance.PainRender.sharedMaterial.SetTexture("_Temp", Resources.Load<Texture2D>(spellDef.Template));
				float fuValue = World.Instance.GetFuValue(text);
				if (fuValue > 0f)
				{
					UIInfo.m_n62.grayed = false;
					// Shown as a percentage with no decimals, e.g. 0.8 appears as 80%.
					UIInfo.m_n63.text = $"{fuValue:P0}";
				}
				else
				{
					UIInfo.m_n62.grayed = true;
					UIInfo.m_n63.text = null;
				}
			}
			MapRender.Instance.PaintPanel.ResetPaint();
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Confirm stays disabled until something has been painted.
		UIInfo.m_n51.enabled = MapRender.Instance.PaintPanel.Painted;
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		if (!pause)
		{
			MainManager.Instance.Pause(true);
			pause = true;
		}
		drawSave = false;
		if (objs.Length > 0)
		{
			drawSave = (bool)objs[0];
		}
		UIInfo.m_n62.grayed = true;
		UIInfo.m_n63.text = null;
		MapRender.Instance.PaintPanel.ResetPaint();
		MapRender.Instance.PaintPanel.gameObject.SetActive(value: true);
		MapRender.Instance.MousePainter.enabled = true;
		UIInfo.m_n25.RemoveChildrenToPool();
		GButton gButton = UIInfo.m_n25.AddItemFromPool().asButton;
		gButton.title = TFMgr.Get("空白");
		gButton.data = null;
		gButton.tooltips = TFMgr.Get("似乎随便画画就可以得到神奇的结果。");
		MapRender.Instance.PainRender.sharedMaterial.SetTexture("_Temp", null);
		foreach (KeyValuePair<string, SpellDef> mapSpellDef in PracticeMgr.Instance.m_mapSpellDefs)
		{
			SpellDef spellDef = PracticeMgr.Instance.GetSpellDef(mapSpellDef.Key);
			// A spell is listed if it has a positive UnLock, no npc was given, or the npc already
			// knows it.
			if (spellDef.UnLock > 0 || npc == null || npc.PropertyMgr.Practice.Spells.Contains(spellDef.Name))
			{
				GButton gButton2 = UIInfo.m_n25.AddItemFromPool().asButton;
				gButton2.title = spellDef.DisplayName;
				gButton2.data = mapSpellDef.Key;
				gButton2.tooltips = spellDef.Desc;
			}
		}
		// Matches the blank entry selected at index 0.
		SelectName = null;
		UIInfo.m_n25.selectedIndex = 0;
		UILogicMgr.Instance.ShowMiniHelp(12, true);
	}

	protected override void OnHide()
	{
		// Guarded so hiding still finishes if either render part is null.
		if (MapRender.Instance.PaintPanel != null)
		{
			MapRender.Instance.PaintPanel.gameObject.SetActive(value: false);
		}
		if (MapRender.Instance.MousePainter != null)
		{
			MapRender.Instance.MousePainter.enabled = false;
		}
		if (pause)
		{
			MainManager.Instance.Play(0f, true);
			pause = false;
		}
	}
}
