/*
 * Typed binding for the WindowTeachMask component: ConstructFromXML binds two graphs at child
 * slots 0 and 1 and two transitions. m_leave is transition 0 and m_enter transition 1, so the
 * order follows the index, not the names.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowTeachMask : GComponent
	{
		public GGraph m_n76;
		public GGraph m_Hole;
		public Transition m_leave;
		public Transition m_enter;
		public const string URL = "ui://0xrxw6g7fewjhd";

		public UI_WindowTeachMask()
		{
		}

		public static UI_WindowTeachMask CreateInstance()
		{
			return (UI_WindowTeachMask)UIPackage.CreateObject("InGame", "WindowTeachMask");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_n76 = (GGraph)GetChildAt(0);
			m_Hole = (GGraph)GetChildAt(1);
			m_leave = GetTransitionAt(0);
			m_enter = GetTransitionAt(1);
		}
	}
}
