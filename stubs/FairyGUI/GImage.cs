// Stand-in for FairyGUI (a UI library no registry serves): GImage, GLoader, GGraph and GGroup (kept, not drawn).
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	/// <summary>An image from the package: colour and how much of it is filled.</summary>
	public class GImage : GObject
	{
		public Color color = Color.white;
		float _fillAmount = 1;

		public GImage()
		{
		}

		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
	}

	/// <summary>Shows the image (or texture) at url; colour and alpha are kept.</summary>
	public class GLoader : GObject
	{
		string _url;
		public Color color = Color.white;
		public NTexture texture;

		public GLoader()
		{
		}

		public string url { get { return _url; } set { _url = value; } }
		public override string icon { get { return _url; } set { _url = value; } }

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			_url = xml.GetAttribute("url") ?? _url;
		}
	}

	/// <summary>A shape, or the holder of an outside object (GoWrapper).</summary>
	public class GGraph : GObject
	{
		public Color color = Color.white;
		GoWrapper _native;

		public GGraph()
		{
		}

		public GoWrapper nativeObject { get { return _native; } }

		public void SetNativeObject(GoWrapper obj)
		{
			_native = obj;
		}
	}

	/// <summary>A group of children in the same component: hiding it hides its members (they name it as their group).</summary>
	public class GGroup : GObject
	{
		public GGroup()
		{
		}
	}
}
