/*
 * Typed binding for the WindowTalk component, built as a GButton. ConstructFromXML lets the button
 * base handle the XML first, then binds twelve children by position, slots 0 to 11, and one
 * transition.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowTalk : GButton
	{
		public GGraph m_n68;
		public GImage m_n64;
		public GImage m_n67;
		public GTextField m_Title;
		public GTextField m_Txt;
		public GImage m_n69;
		public GImage m_n71;
		public GImage m_n72;
		public GImage m_n73;
		public GLoader m_icon;
		public UI_WndBnt_Menu m_n75;
		public GGroup m_n74;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7c0egho";

		public UI_WindowTalk()
		{
		}

		public static UI_WindowTalk CreateInstance()
		{
			return (UI_WindowTalk)UIPackage.CreateObject("InGame", "WindowTalk");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n68 = (GGraph)GetChildAt(0);
			m_n64 = (GImage)GetChildAt(1);
			m_n67 = (GImage)GetChildAt(2);
			m_Title = (GTextField)GetChildAt(3);
			m_Txt = (GTextField)GetChildAt(4);
			m_n69 = (GImage)GetChildAt(5);
			m_n71 = (GImage)GetChildAt(6);
			m_n72 = (GImage)GetChildAt(7);
			m_n73 = (GImage)GetChildAt(8);
			m_icon = (GLoader)GetChildAt(9);
			m_n75 = (UI_WndBnt_Menu)GetChildAt(10);
			m_n74 = (GGroup)GetChildAt(11);
			// Transitions use their own index list, separate from children, so m_t0 is transition
			// 0 even though child 0 is m_n68.
			m_t0 = GetTransitionAt(0);
		}
	}
}
