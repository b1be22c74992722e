// Stand-in for FairyGUI (a UI library no registry serves): UIPackage, the views of one package, and the objects built from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	public enum DestroyMethod { Destroy, Unload, None, ReleaseTemp, Custom }

	/// <summary>Answers a resource of a package (for a package added with a loader): name + extension, of type; how to free it.</summary>
	public delegate object LoadResource(string name, string extension, Type type, out DestroyMethod destroyMethod);

	/// <summary>One component of a package's view file.</summary>
	internal class PackageItem
	{
		public UIPackage owner;
		public string id;
		public string name;
		/// <summary>component, button, label, progress, slider, combobox or scrollbar.</summary>
		public string kind;
		public XML xml;
		public string url { get { return "ui://" + owner.id + id; } }
	}

	/// <summary>A package of views read from its view file (Data/UI/NAME.xml): its components by name and id;
	/// CreateObject builds one: the registered UI_* class (or the plain class of its kind), its controllers, children and transitions,
	/// then ConstructFromXML.</summary>
	public class UIPackage
	{
		static readonly List<UIPackage> _packages = new List<UIPackage>();

		readonly Dictionary<string, PackageItem> _itemsByName = new Dictionary<string, PackageItem>();
		readonly Dictionary<string, PackageItem> _itemsById = new Dictionary<string, PackageItem>();

		public string id { get; private set; }
		public string name { get; private set; }
		public string assetPath { get; private set; }

		/// <summary>Adds the package whose view file is assetPath + ".xml", under Application.dataPath (or Data/Resources, or as given).</summary>
		public static UIPackage AddPackage(string assetPath)
		{
			UIPackage found = Find(assetPath);
			if (found != null)
				return found;
			// This stub reads an XML view file from disk at these paths; FairyGUI itself loads the
			// binary package asset assetPath + "_fui" (.bytes) through Resources.
			string file = null;
			foreach (string candidate in new[]
			{
				assetPath + ".xml",
				Path.Combine(Application.dataPath, assetPath + ".xml"),
				Path.Combine(Application.dataPath, "Resources", assetPath + ".xml"),
				Path.Combine(Application.dataPath, "UI", Path.GetFileName(assetPath) + ".xml")
			})
			{
				if (File.Exists(candidate))
				{
					file = candidate;
					break;
				}
			}
			// A package that cannot be found is logged and gives null here; FairyGUI throws an
			// exception when it cannot load a package.
			if (file == null)
			{
				Debug.LogError("FairyGUI: no view file for package '" + assetPath + "' (looked for " + assetPath + ".xml under " + Application.dataPath + ")");
				return null;
			}
			return Add(assetPath, File.ReadAllText(file, Encoding.UTF8), file);
		}

		/// <summary>Adds the package whose view file the loader gives for (assetPath, ".xml").</summary>
		public static UIPackage AddPackage(string assetPath, LoadResource loadFunc)
		{
			UIPackage found = Find(assetPath);
			if (found != null)
				return found;
			DestroyMethod dm;
			// The loader is asked for assetPath with ".xml" here; FairyGUI asks it for assetPath +
			// "_fui" with ".bytes" and reads a binary package.
			object res = loadFunc(assetPath, ".xml", typeof(TextAsset), out dm);
			string text = null;
			if (res is byte[])
				text = Encoding.UTF8.GetString((byte[])res);
			else if (res is TextAsset)
				text = ((TextAsset)res).text;
			else if (res is string)
				text = (string)res;
			if (string.IsNullOrEmpty(text))
			{
				Debug.LogError("FairyGUI: no view file for package '" + assetPath + "'");
				return null;
			}
			return Add(assetPath, text, assetPath + ".xml");
		}

		static UIPackage Find(string assetPath)
		{
			foreach (UIPackage p in _packages)
				if (p.assetPath == assetPath)
					return p;
			return null;
		}

		static UIPackage Add(string assetPath, string text, string source)
		{
			XElement root;
			try
			{
				root = XElement.Parse(text);
			}
			catch (System.Xml.XmlException e)
			{
				Debug.LogError("FairyGUI: view file " + source + " is not valid XML: " + e.Message);
				return null;
			}
			UIPackage pkg = new UIPackage();
			pkg.assetPath = assetPath;
			pkg.name = (string)root.Attribute("name") ?? Path.GetFileName(assetPath);
			pkg.id = (string)root.Attribute("id") ?? pkg.name;
			foreach (XElement e in root.Elements("component"))
			{
				PackageItem pi = new PackageItem();
				pi.owner = pkg;
				pi.name = (string)e.Attribute("name");
				pi.id = (string)e.Attribute("id") ?? pi.name;
				pi.kind = (string)e.Attribute("kind") ?? "component";
				pi.xml = new XML(e);
				if (pi.name != null)
					pkg._itemsByName[pi.name] = pi;
				pkg._itemsById[pi.id] = pi;
			}
			UIPackage old = GetByName(pkg.name);
			if (old != null)
				_packages.Remove(old);
			_packages.Add(pkg);
			return pkg;
		}

		public static UIPackage GetByName(string name)
		{
			foreach (UIPackage p in _packages)
				if (p.name == name)
					return p;
			return null;
		}

		public static GObject CreateObject(string pkgName, string resName)
		{
			UIPackage pkg = GetByName(pkgName);
			PackageItem pi = null;
			// An unknown package or component is logged and built as an empty object here, so the
			// caller gets an object, where FairyGUI logs and returns null.
			if (pkg == null || !pkg._itemsByName.TryGetValue(resName, out pi))
			{
				Debug.LogError("FairyGUI: " + (pkg == null ? "package " + pkgName + " is not added" : "no view for " + pkgName + "/" + resName) + "; building it empty");
				return CreateMissing(UIObjectFactory.FindExtensionByName(resName), resName);
			}
			return Build(pi);
		}

		public static GObject CreateObjectFromURL(string url)
		{
			PackageItem pi = GetItemByURL(url);
			// As above, an unresolved URL builds an empty object in this stub instead of the null
			// FairyGUI returns.
			if (pi == null)
			{
				Debug.LogError("FairyGUI: no view for " + url + "; building it empty");
				return CreateMissing(UIObjectFactory.GetExtension(url), url);
			}
			return Build(pi);
		}

		internal static PackageItem GetItemByURL(string url)
		{
			if (url == null || !url.StartsWith("ui://"))
				return null;
			string rest = url.Substring(5);
			foreach (UIPackage p in _packages)
			{
				PackageItem pi;
				if (rest.StartsWith(p.id) && p._itemsById.TryGetValue(rest.Substring(p.id.Length), out pi))
					return pi;
				int slash = rest.IndexOf('/');
				if (slash > 0 && rest.Substring(0, slash) == p.name && p._itemsByName.TryGetValue(rest.Substring(slash + 1), out pi))
					return pi;
			}
			return null;
		}

		/// <summary>An object for a component the views lack: logged, of the registered class when known, with no children, not bound.</summary>
		static GObject CreateMissing(Type type, string name)
		{
			GObject obj = type != null ? (GObject)Activator.CreateInstance(type) : new GComponent();
			obj.name = name;
			return obj;
		}

		static GObject Build(PackageItem pi)
		{
			GObject obj = UIObjectFactory.NewObject(pi);
			obj.packageItem = pi;
			GComponent com = obj as GComponent;
			if (com == null)
				return obj;
			XML xml = pi.xml;
			foreach (XML c in xml.Elements("controller"))
			{
				string pages = c.GetAttribute("pages", string.Empty);
				com.AddController(new Controller(c.GetAttribute("name"), pages.Length > 0 ? pages.Split(',') : new string[0], c.GetAttributeInt("selected", 0)));
			}
			List<KeyValuePair<GObject, string>> grouped = new List<KeyValuePair<GObject, string>>();
			foreach (XML c in xml.Elements())
			{
				if (c.name == "controller" || c.name == "transition" || c.name == "item")
					continue;
				GObject child = pi.owner.CreateChild(c);
				com.AddChild(child);
				child.Setup(c);
				string g = c.GetAttribute("group");
				if (g != null)
					grouped.Add(new KeyValuePair<GObject, string>(child, g));
				GList list = child as GList;
				if (list != null)
				{
					foreach (XML item in c.Elements("item"))
					{
						string src = item.GetAttribute("src");
						GObject io = list.AddItemFromPool(src != null ? pi.owner.ResolveURL(src) : null);
						io.Setup(item);
					}
				}
			}
			foreach (KeyValuePair<GObject, string> kv in grouped)
				kv.Key.group = com.GetChild(kv.Value) as GGroup;
			foreach (XML c in xml.Elements("transition"))
			{
				Transition t = new Transition(com);
				t.name = c.GetAttribute("name");
				t.duration = c.GetAttributeFloat("duration", 0);
				com._transitions.Add(t);
			}
			com.ConstructFromXML(xml);
			return com;
		}

		/// <summary>A component name of this package, or a ui:// URL, as a URL.</summary>
		string ResolveURL(string src)
		{
			if (src.StartsWith("ui://"))
				return src;
			PackageItem pi;
			if (_itemsByName.TryGetValue(src, out pi))
				return pi.url;
			return "ui://" + name + "/" + src;
		}

		GObject CreateChild(XML c)
		{
			string kind = c.name;
			if (kind == "component")
			{
				string src = c.GetAttribute("src");
				if (src == null)
				{
					Debug.LogError("FairyGUI: child " + c.GetAttribute("name") + " in package " + name + " names no src; building it empty");
					return new GComponent();
				}
				return CreateObjectFromURL(ResolveURL(src));
			}
			GObject obj = UIObjectFactory.NewObject(kind);
			GList list = obj as GList;
			if (list != null)
			{
				string item = c.GetAttribute("item");
				if (item != null)
					list.defaultItem = ResolveURL(item);
			}
			return obj;
		}
	}
}
