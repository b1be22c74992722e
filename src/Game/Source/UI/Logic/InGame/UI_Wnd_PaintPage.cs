/*
 * Typed wrapper for the InGame component Wnd_PaintPage, a plain GComponent rather than a button.
 * CreateInstance builds it from the package. ConstructFromXML stores its twenty children by index
 * into text fields, images, a list, two graphs, a group and nested UI_FiveBaseShow, UI_Button and
 * UI_Checkbox components.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_Wnd_PaintPage : GComponent
	{
		public GImage m_n0;
		public GTextField m_name;
		public GTextField m_sex;
		public GTextField m_age;
		public GList m_n4;
		public GTextField m_n5;
		public GTextField m_n7;
		public GTextField m_n8;
		public GTextField m_n9;
		public GTextField m_n10;
		public UI_FiveBaseShow m_n11;
		public GTextField m_n12;
		public GGraph m_f1;
		public GGraph m_f2;
		public GImage m_n16;
		public GTextField m_n17;
		public UI_Button m_n13;
		public UI_Checkbox m_n32;
		public GGroup m_n31;
		public GTextField m_n35;

		public const string URL = "ui://0xrxw6g7rz8yjr";

		public static UI_Wnd_PaintPage CreateInstance()
		{
			return (UI_Wnd_PaintPage)UIPackage.CreateObject("InGame", "Wnd_PaintPage");
		}

		public override void ConstructFromXML(XML xml)
		{
			// The children must exist before the casts below, so the base build runs first. Each
			// cast assumes the child at that index has that type, so reordering children in the
			// component changes which field gets which object.
			base.ConstructFromXML(xml);

			m_n0 = (GImage)GetChildAt(0);
			m_name = (GTextField)GetChildAt(1);
			m_sex = (GTextField)GetChildAt(2);
			m_age = (GTextField)GetChildAt(3);
			m_n4 = (GList)GetChildAt(4);
			m_n5 = (GTextField)GetChildAt(5);
			m_n7 = (GTextField)GetChildAt(6);
			m_n8 = (GTextField)GetChildAt(7);
			m_n9 = (GTextField)GetChildAt(8);
			m_n10 = (GTextField)GetChildAt(9);
			m_n11 = (UI_FiveBaseShow)GetChildAt(10);
			m_n12 = (GTextField)GetChildAt(11);
			m_f1 = (GGraph)GetChildAt(12);
			m_f2 = (GGraph)GetChildAt(13);
			m_n16 = (GImage)GetChildAt(14);
			m_n17 = (GTextField)GetChildAt(15);
			m_n13 = (UI_Button)GetChildAt(16);
			m_n32 = (UI_Checkbox)GetChildAt(17);
			m_n31 = (GGroup)GetChildAt(18);
			m_n35 = (GTextField)GetChildAt(19);
		}
	}
}
