/*
 * Typed binding for the WindowShowPic component, which is built as a GButton; ConstructFromXML
 * runs the button's own setup first and then binds a graph, a text field and an image at slots 0
 * to 2.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowShowPic : GButton
	{
		public GGraph m_n73;
		public GTextField m_n70;
		public GImage m_n72;
		public const string URL = "ui://0xrxw6g7qt1q4s";

		public UI_WindowShowPic()
		{
		}

		public static UI_WindowShowPic CreateInstance()
		{
			return (UI_WindowShowPic)UIPackage.CreateObject("InGame", "WindowShowPic");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n73 = (GGraph)GetChildAt(0);
			m_n70 = (GTextField)GetChildAt(1);
			m_n72 = (GImage)GetChildAt(2);
		}
	}
}
