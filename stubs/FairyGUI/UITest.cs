// Stand-in for FairyGUI (a UI library no registry serves): UITest, the pointer and keyboard of this build.
// The host example and the tests click shown objects, type into inputs and read the screen as text through it.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FairyGUI
{
	/// <summary>Clicks and typing on the shown UI, landing only where a real pointer could, and the screen as text.
	/// A path is the window (its name or class, or its content pane's name, class or view name; a popup by its name),
	/// then child names (an "m_" prefix may be left on) or list indexes, separated by "/", e.g. "Wnd_Save/n3" or "Wnd_GameMain/MainMenu/4".</summary>
	public static class UITest
	{
		/// <summary>Why the last Click or Type did not land.</summary>
		public static string LastError { get; private set; }

		/// <summary>Clicks the object at path as a pointer would: only when it is shown, touchable and not under a modal window;
		/// a click outside the open popups closes them; the nearest button takes the click (Check toggles, Radio selects,
		/// a list item is selected in its list, a button bound to a controller selects its page), then onClick bubbles from the object
		/// up to the root (lists call onClickItem, a window's closeButton hides it). Returns false (see LastError) when it cannot land.</summary>
		public static bool Click(string path)
		{
			GObject target = Reach(path);
			if (target == null)
				return false;
			GRoot root = GRoot.inst;
			HidePopupsOutside(target);
			GTextInput input = InputOf(target);
			Stage.inst.SetFocus(input != null ? input.inputTextField : null);
			Window win = WindowOf(target);
			if (win != null && win.bringToFontOnClick)
				root.BringToFront(win);
			Stage.touchTarget = target;
			try
			{
				for (GObject o = target; o != null; o = o.parent)
				{
					GButton b = o as GButton;
					if (b != null)
					{
						b.ApplyClick();
						break;
					}
				}
				InputEvent evt = new InputEvent();
				evt.button = 0;
				target.BubbleEvent("onClick", null, evt);
			}
			finally
			{
				Stage.touchTarget = null;
			}
			return true;
		}

		/// <summary>Types text into the input at path (or into the input title of the label at path) as the player would:
		/// only where a click could land; restrict and maxLength filter it; it replaces the text and calls onChanged;
		/// a text ending in "\n" is then submitted (onSubmit). On a slider, the text is the value dragged to (onChanged).</summary>
		public static bool Type(string path, string text)
		{
			GObject target = Reach(path);
			if (target == null)
				return false;
			HidePopupsOutside(target);
			GSlider slider = target as GSlider;
			if (slider != null)
			{
				double v;
				if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					return Fail("'" + text + "' is not a number for slider " + path);
				slider.DragTo(v);
				return true;
			}
			GTextInput input = InputOf(target);
			if (input == null)
				return Fail(path + " is a " + target.GetType().Name + ", not an input");
			if (!input.editable)
				return Fail(path + " is not editable");
			Stage.inst.SetFocus(input.inputTextField);
			bool submit = text.EndsWith("\n");
			if (submit)
				text = text.TrimEnd('\n', '\r');
			input.text = input.Filter(text);
			input.onChanged.Call();
			if (submit)
				input.onSubmit.Call();
			return true;
		}

		/// <summary>The shown windows and popups, back to front, with their visible objects' texts and states, one per line.</summary>
		public static string Dump()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GObject c in GRoot.inst.GetChildren())
			{
				if (!c.visible)
					continue;
				Window w = c as Window;
				if (w != null)
				{
					sb.Append("Window ").Append(w.GetType().Name);
					if (!string.IsNullOrEmpty(w.name))
						sb.Append(" '").Append(w.name).Append('\'');
					if (w.contentPane != null)
						sb.Append(" (").Append(ViewName(w.contentPane)).Append(')');
					if (w.contentPane is GLabel && !string.IsNullOrEmpty(((GLabel)w.contentPane).title))
						sb.Append(' ').Append(Quote(((GLabel)w.contentPane).title));
					if (w.modal)
						sb.Append(" modal");
					if (w.isTop)
						sb.Append(" top");
					sb.Append('\n');
					if (w.contentPane != null && w.contentPane.parent == w)
						DumpChildren(w.contentPane, sb, 1);
				}
				else
				{
					sb.Append(GRoot.inst.popups.Contains(c) ? "Popup " : "Root ").Append(Label(c, -1)).Append('\n');
					GComponent com = c as GComponent;
					if (com != null)
						DumpChildren(com, sb, 1);
				}
			}
			return sb.ToString();
		}

		/// <summary>Closes every window and popup and drops the focus (a fresh screen, e.g. between tests).</summary>
		public static void Reset()
		{
			GRoot.inst.HidePopup();
			GRoot.inst.CloseAllWindows();
			foreach (GObject c in GRoot.inst.GetChildren())
				GRoot.inst.RemoveChild(c);
			Stage.inst.SetFocus(null);
			Stage.touchTarget = null;
		}

		static bool Fail(string why)
		{
			LastError = why;
			UnityEngine.Debug.LogWarning("UITest: " + why);
			return false;
		}

		/// <summary>The object at path, when a pointer could land on it; else null with LastError set.</summary>
		static GObject Reach(string path)
		{
			LastError = null;
			if (string.IsNullOrEmpty(path))
			{
				Fail("empty path");
				return null;
			}
			string[] segs = path.Split('/');
			GRoot root = GRoot.inst;
			GObject top = null;
			GObject[] entries = root.GetChildren();
			for (int i = entries.Length - 1; i >= 0 && top == null; i--)
				if (MatchesRoot(entries[i], segs[0]))
					top = entries[i];
			if (top == null)
			{
				Fail("no shown window or popup '" + segs[0] + "' (shown: " + RootNames() + ")");
				return null;
			}
			Window topWin = top as Window;
			GObject cur = topWin != null && topWin.contentPane != null && topWin.contentPane.parent == topWin ? topWin.contentPane : top;
			for (int s = 1; s < segs.Length; s++)
			{
				GComponent com = cur as GComponent;
				GObject next = null;
				if (com != null)
				{
					string seg = segs[s];
					next = com.GetChild(seg);
					if (next == null && seg.StartsWith("m_"))
						next = com.GetChild(seg.Substring(2));
					int index;
					if (next == null && int.TryParse(seg, out index) && index >= 0 && index < com.numChildren)
						next = com.GetChildAt(index);
				}
				if (next == null)
				{
					Fail("no '" + segs[s] + "' in " + string.Join("/", segs, 0, s) + (com != null ? " (children: " + ChildNames(com) + ")" : " (not a component)"));
					return null;
				}
				cur = next;
			}
			if (!cur.IsShownInTree())
			{
				Fail(path + " is not visible");
				return null;
			}
			for (GObject o = cur; o != null; o = o.parent)
			{
				if (!o.touchable)
				{
					Fail(path + " is not touchable" + (o != cur ? " (" + Label(o, -1) + " is not)" : string.Empty));
					return null;
				}
			}
			int topIndex = root.GetChildIndex(top);
			for (int i = topIndex + 1; i < root.numChildren; i++)
			{
				Window w = root.GetChildAt(i) as Window;
				if (w != null && w.modal && w.visible)
				{
					Fail(path + " is covered by the modal window " + w.GetType().Name);
					return null;
				}
			}
			return cur;
		}

		static bool MatchesRoot(GObject o, string seg)
		{
			if (o.name == seg || o.GetType().Name == seg || (o.packageItem != null && o.packageItem.name == seg))
				return true;
			Window w = o as Window;
			return w != null && w.contentPane != null && MatchesRoot(w.contentPane, seg);
		}

		static void HidePopupsOutside(GObject target)
		{
			foreach (GObject p in GRoot.inst.popups.ToArray())
				if (p != target && !(p is GComponent && ((GComponent)p).IsAncestorOf(target)))
					GRoot.inst.HidePopup(p);
		}

		static Window WindowOf(GObject o)
		{
			while (o != null && !(o is Window))
				o = o.parent;
			return o as Window;
		}

		static GTextInput InputOf(GObject o)
		{
			GTextInput input = o as GTextInput;
			if (input != null)
				return input;
			GLabel label = o as GLabel;
			if (label != null && label.titleInput != null)
				return label.titleInput;
			GComponent com = o as GComponent;
			return com != null ? com.GetChild("title") as GTextInput : null;
		}

		static string RootNames()
		{
			List<string> names = new List<string>();
			foreach (GObject c in GRoot.inst.GetChildren())
			{
				Window w = c as Window;
				names.Add(w != null ? w.GetType().Name + (w.contentPane != null ? "(" + ViewName(w.contentPane) + ")" : string.Empty) : Label(c, -1));
			}
			return names.Count > 0 ? string.Join(", ", names) : "none";
		}

		static string ChildNames(GComponent com)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < com.numChildren; i++)
				names.Add(string.IsNullOrEmpty(com.GetChildAt(i).name) ? i.ToString() : com.GetChildAt(i).name);
			return names.Count > 0 ? string.Join(", ", names) : "none";
		}

		static string ViewName(GObject o)
		{
			if (o.packageItem != null)
				return o.packageItem.name;
			return o.GetType().Name;
		}

		static string Label(GObject o, int index)
		{
			string n = !string.IsNullOrEmpty(o.name) ? o.name : (index >= 0 ? "[" + index + "]" : ViewName(o));
			if (o.parent is GList && index >= 0)
				n = "[" + index + "]" + (string.IsNullOrEmpty(o.name) ? string.Empty : " " + o.name);
			return n;
		}

		static void DumpChildren(GComponent com, StringBuilder sb, int depth)
		{
			for (int i = 0; i < com.numChildren; i++)
			{
				GObject c = com.GetChildAt(i);
				if (!c.IsShownInTree())
					continue;
				if (c.name == "title" && c is GTextField && !(c is GTextInput) && (com is GButton || com is GLabel))
					continue;
				string state = State(c);
				GComponent cc = c as GComponent;
				if (state == null && cc == null)
					continue;
				sb.Append(' ', depth * 2).Append(Label(c, i)).Append(": ").Append(Kind(c));
				if (!string.IsNullOrEmpty(state))
					sb.Append(' ').Append(state);
				if (c.grayed)
					sb.Append(" grayed");
				if (!c.touchable)
					sb.Append(" untouchable");
				sb.Append('\n');
				if (cc != null && !(c is GComboBox))
					DumpChildren(cc, sb, depth + 1);
			}
		}

		static string Kind(GObject o)
		{
			if (o is GTextInput) return "Input";
			if (o is GRichTextField) return "RichText";
			if (o is GTextField) return "Text";
			if (o is GButton) return "Button";
			if (o is GLabel) return "Label";
			if (o is GList) return "List";
			if (o is GComboBox) return "ComboBox";
			if (o is GProgressBar) return "ProgressBar";
			if (o is GSlider) return "Slider";
			if (o is GLoader) return "Loader";
			return "Component";
		}

		/// <summary>What the object shows: text, selection, value, controller pages; null for an object that shows nothing to read.</summary>
		static string State(GObject o)
		{
			List<string> parts = new List<string>();
			GTextInput input = o as GTextInput;
			if (input != null)
			{
				parts.Add(Quote(input.text));
				if (string.IsNullOrEmpty(input.text) && !string.IsNullOrEmpty(input.promptText))
					parts.Add("prompt=" + Quote(input.promptText));
				if (input.inputTextField == Stage.inst.focus)
					parts.Add("focused");
				return string.Join(" ", parts);
			}
			GTextField tf = o as GTextField;
			if (tf != null)
				return string.IsNullOrEmpty(tf.text) ? null : Quote(tf.text);
			GLoader loader = o as GLoader;
			if (loader != null)
				return string.IsNullOrEmpty(loader.url) ? null : "url=" + loader.url;
			GComponent com = o as GComponent;
			if (com == null)
				return null;
			GButton b = o as GButton;
			if (b != null)
			{
				if (!string.IsNullOrEmpty(b.title))
					parts.Add(Quote(b.title));
				if (b.selected)
					parts.Add("selected");
			}
			GLabel l = o as GLabel;
			if (l != null && !string.IsNullOrEmpty(l.title) && l.titleInput == null)
				parts.Add(Quote(l.title));
			GProgressBar pb = o as GProgressBar;
			if (pb != null)
				parts.Add("value=" + pb.value.ToString(CultureInfo.InvariantCulture) + "/" + pb.max.ToString(CultureInfo.InvariantCulture));
			GSlider sl = o as GSlider;
			if (sl != null)
				parts.Add("value=" + sl.value.ToString(CultureInfo.InvariantCulture) + "/" + sl.max.ToString(CultureInfo.InvariantCulture));
			GComboBox cb = o as GComboBox;
			if (cb != null)
				parts.Add(Quote(cb.text) + " items=" + cb.items.Length);
			GList list = o as GList;
			if (list != null)
			{
				parts.Add("items=" + list.numItems);
				List<int> sel = list.GetSelection();
				if (sel.Count > 0)
					parts.Add("selected=" + string.Join(",", sel));
			}
			foreach (Controller c in com._controllers)
				if (c.name != "button" || b == null)
					parts.Add(c.name + "=" + c.selectedPage);
			return string.Join(" ", parts);
		}

		static string Quote(string s)
		{
			return "\"" + (s ?? string.Empty).Replace("\n", "\\n") + "\"";
		}
	}
}
