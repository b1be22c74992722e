/*
 * Typed binding for the WindowTeach component, built as a GLabel. CreateInstance builds it from
 * the InGame package; ConstructFromXML runs the label base first, then binds one controller, 31
 * children in slots 0 to 30 and one transition, including the four groups m_Move, m_Mouse,
 * m_Normal and m_Speed.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowTeach : GLabel
	{
		public Controller m_Mode;
		public GImage m_n94;
		public GImage m_n95;
		public GImage m_n96;
		public UI_Bntkey m_n97;
		public UI_Bntkey m_n98;
		public UI_Bntkey m_n99;
		public UI_Bntkey m_n100;
		public GImage m_n102;
		public GTextField m_n103;
		public GGroup m_Move;
		public GImage m_n105;
		public GImage m_n106;
		public GImage m_n107;
		public GImage m_n108;
		public GTextField m_n109;
		public GTextField m_n110;
		public GTextField m_n111;
		public UI_Bntkey m_n113;
		public GTextField m_n114;
		public GGroup m_Mouse;
		public GLoader m_icon;
		public GTextField m_title;
		public GGroup m_Normal;
		public UI_WndBnt m_n93;
		public UI_Bntkey m_n120;
		public UI_Bntkey m_n121;
		public UI_Bntkey m_n122;
		public GTextField m_n124;
		public GTextField m_n125;
		public GTextField m_n127;
		public GGroup m_Speed;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7h1t8c1";

		public UI_WindowTeach()
		{
		}

		/// <summary>
		/// Throws InvalidCastException if the package object for this name is not of this type.
		/// </summary>
		public static UI_WindowTeach CreateInstance()
		{
			return (UI_WindowTeach)UIPackage.CreateObject("InGame", "WindowTeach");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Controllers, children and transitions each have their own index list, so m_Mode,
			// m_n94 and m_t0 all use index 0.
			m_Mode = GetControllerAt(0);
			m_n94 = (GImage)GetChildAt(0);
			m_n95 = (GImage)GetChildAt(1);
			m_n96 = (GImage)GetChildAt(2);
			m_n97 = (UI_Bntkey)GetChildAt(3);
			m_n98 = (UI_Bntkey)GetChildAt(4);
			m_n99 = (UI_Bntkey)GetChildAt(5);
			m_n100 = (UI_Bntkey)GetChildAt(6);
			m_n102 = (GImage)GetChildAt(7);
			m_n103 = (GTextField)GetChildAt(8);
			// Groups take a slot in the same child list as the widgets: m_Move is slot 9, m_Mouse
			// 19, m_Normal 22 and m_Speed 30, so a shift before any of them moves all later slots.
			m_Move = (GGroup)GetChildAt(9);
			m_n105 = (GImage)GetChildAt(10);
			m_n106 = (GImage)GetChildAt(11);
			m_n107 = (GImage)GetChildAt(12);
			m_n108 = (GImage)GetChildAt(13);
			m_n109 = (GTextField)GetChildAt(14);
			m_n110 = (GTextField)GetChildAt(15);
			m_n111 = (GTextField)GetChildAt(16);
			m_n113 = (UI_Bntkey)GetChildAt(17);
			m_n114 = (GTextField)GetChildAt(18);
			m_Mouse = (GGroup)GetChildAt(19);
			m_icon = (GLoader)GetChildAt(20);
			m_title = (GTextField)GetChildAt(21);
			m_Normal = (GGroup)GetChildAt(22);
			m_n93 = (UI_WndBnt)GetChildAt(23);
			m_n120 = (UI_Bntkey)GetChildAt(24);
			m_n121 = (UI_Bntkey)GetChildAt(25);
			m_n122 = (UI_Bntkey)GetChildAt(26);
			m_n124 = (GTextField)GetChildAt(27);
			m_n125 = (GTextField)GetChildAt(28);
			m_n127 = (GTextField)GetChildAt(29);
			m_Speed = (GGroup)GetChildAt(30);
			m_t0 = GetTransitionAt(0);
		}
	}
}
