/*
 * Typed binding for the WindowSkillTree component: CreateInstance builds it from the InGame
 * package, and ConstructFromXML binds one controller and ten children by position, among them
 * three lists, three UI_GongNameLableBak labels and several images.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSkillTree : GComponent
	{
		public Controller m_Mode;
		public UI_WindowFrame m_frame;
		public GList m_tree;
		public GImage m_n147;
		public GList m_workskill;
		public UI_GongNameLableBak m_title;
		public GImage m_n151;
		public GList m_equptskill;
		public UI_GongNameLableBak m_title_2;
		public GImage m_n156;
		public UI_GongNameLableBak m_n155;
		public const string URL = "ui://0xrxw6g7cfyni2";

		public UI_WindowSkillTree()
		{
		}

		public static UI_WindowSkillTree CreateInstance()
		{
			return (UI_WindowSkillTree)UIPackage.CreateObject("InGame", "WindowSkillTree");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Controllers and children are numbered separately, so m_Mode at controller 0 and
			// m_frame at child 0 do not clash. m_title and m_title_2 share a type and are told
			// apart only by slots 4 and 7.
			m_Mode = GetControllerAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_tree = (GList)GetChildAt(1);
			m_n147 = (GImage)GetChildAt(2);
			m_workskill = (GList)GetChildAt(3);
			m_title = (UI_GongNameLableBak)GetChildAt(4);
			m_n151 = (GImage)GetChildAt(5);
			m_equptskill = (GList)GetChildAt(6);
			m_title_2 = (UI_GongNameLableBak)GetChildAt(7);
			m_n156 = (GImage)GetChildAt(8);
			m_n155 = (UI_GongNameLableBak)GetChildAt(9);
		}
	}
}
