// Stand-in for FairyGUI (a UI library no registry serves): GScrollBar, the bar of a scrolling component.
using FairyGUI.Utils;

namespace FairyGUI
{
	/// <summary>A scroll bar: how far (0..1) its target is scrolled and how much of it shows.</summary>
	public class GScrollBar : GComponent
	{
		float _scrollPerc;
		float _displayPerc = 1;

		public GScrollBar()
		{
		}

		public float scrollPerc { get { return _scrollPerc; } set { _scrollPerc = System.Math.Max(0, System.Math.Min(1, value)); } }
		public float displayPerc { get { return _displayPerc; } set { _displayPerc = System.Math.Max(0, System.Math.Min(1, value)); } }

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
		}
	}
}
