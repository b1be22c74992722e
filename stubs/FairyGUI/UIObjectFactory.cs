// Stand-in for FairyGUI (a UI library no registry serves): UIObjectFactory, which class a view item is built as.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
	/// <summary>Which class builds each view item: the game registers its generated UI_* classes by URL (InGameBinder);
	/// an item with none is built as the plain class of its kind.</summary>
	public class UIObjectFactory
	{
		static readonly Dictionary<string, Type> _extensions = new Dictionary<string, Type>();

		public static void SetPackageItemExtension(string url, Type type)
		{
			if (url == null)
				throw new ArgumentException("Invalid url: null");
			_extensions[url] = type;
		}

		internal static Type GetExtension(string url)
		{
			Type t;
			return url != null && _extensions.TryGetValue(url, out t) ? t : null;
		}

		/// <summary>The registered class named UI_name, for an item that is not in the views.</summary>
		internal static Type FindExtensionByName(string resName)
		{
			foreach (Type t in _extensions.Values)
				if (t.Name == "UI_" + resName)
					return t;
			return null;
		}

		/// <summary>A new object of the class registered for the item, else of the item's kind.</summary>
		internal static GObject NewObject(PackageItem pi)
		{
			Type t = GetExtension(pi.url);
			if (t != null)
				return (GObject)Activator.CreateInstance(t);
			return NewObject(pi.kind);
		}

		internal static GObject NewObject(string kind)
		{
			switch (kind)
			{
				case "button": return new GButton();
				case "label": return new GLabel();
				case "progress": return new GProgressBar();
				case "slider": return new GSlider();
				case "combobox": return new GComboBox();
				case "scrollbar": return new GScrollBar();
				case "image": return new GImage();
				case "graph": return new GGraph();
				case "loader": return new GLoader();
				case "group": return new GGroup();
				case "text": return new GTextField();
				case "richtext": return new GRichTextField();
				case "input": return new GTextInput();
				case "list": return new GList();
				default: return new GComponent();
			}
		}
	}
}
