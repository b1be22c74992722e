/*
 * Typed binding for the WindowSetting component of the InGame package. CreateInstance asks
 * UIPackage for the component and casts it. During construction, ConstructFromXML reads the 30
 * children by index into the public fields, so other code must wait until construction finishes
 * before touching them.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSetting : GComponent
	{
		public UI_WindowFrame m_frame;
		public GImage m_n120;
		public UI_SliderH m_music;
		public GTextField m_n92;
		public UI_SliderH m_voice;
		public GTextField m_n94;
		public UI_SliderH m_uiscale;
		public GTextField m_n97;
		public UI_Button m_n105;
		public GTextField m_n106;
		public UI_Button m_n107;
		public GTextField m_n108;
		public GTextField m_n111;
		public UI_ComboBox m_n113;
		public UI_Checkbox m_n114;
		public UI_SliderH m_save;
		public GTextField m_n115;
		public GTextField m_n116;
		public UI_Checkbox m_n117;
		public UI_Checkbox m_n118;
		public UI_ComboBox m_n119;
		public UI_Checkbox m_n121;
		public UI_Button m_n123;
		public UI_ComboBox m_n124;
		public UI_Checkbox m_n125;
		public UI_ComboBox m_n133;
		public UI_Checkbox m_n127;
		public UI_Checkbox m_n130;
		public UI_Checkbox m_n129;
		public GTextInput m_n112;
		public const string URL = "ui://0xrxw6g7f4upcl";

		/// <summary>
		/// Left empty because the children do not exist yet at this point, so binding waits for
		/// ConstructFromXML.
		/// </summary>
		public UI_WindowSetting()
		{
		}

		/// <summary>
		/// The cast throws InvalidCastException if the package returns an object of another type
		/// for this component name.
		/// </summary>
		public static UI_WindowSetting CreateInstance()
		{
			return (UI_WindowSetting)UIPackage.CreateObject("InGame", "WindowSetting");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// Each index is the child's position in the component's child list, not anything taken
			// from the field name: m_frame is slot 0 and m_n112 is slot 29. Adding or moving a
			// child shifts the later slots, so the casts after it fail or bind the wrong widget.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n120 = (GImage)GetChildAt(1);
			m_music = (UI_SliderH)GetChildAt(2);
			m_n92 = (GTextField)GetChildAt(3);
			m_voice = (UI_SliderH)GetChildAt(4);
			m_n94 = (GTextField)GetChildAt(5);
			m_uiscale = (UI_SliderH)GetChildAt(6);
			m_n97 = (GTextField)GetChildAt(7);
			m_n105 = (UI_Button)GetChildAt(8);
			m_n106 = (GTextField)GetChildAt(9);
			m_n107 = (UI_Button)GetChildAt(10);
			m_n108 = (GTextField)GetChildAt(11);
			m_n111 = (GTextField)GetChildAt(12);
			m_n113 = (UI_ComboBox)GetChildAt(13);
			m_n114 = (UI_Checkbox)GetChildAt(14);
			m_save = (UI_SliderH)GetChildAt(15);
			m_n115 = (GTextField)GetChildAt(16);
			m_n116 = (GTextField)GetChildAt(17);
			m_n117 = (UI_Checkbox)GetChildAt(18);
			m_n118 = (UI_Checkbox)GetChildAt(19);
			m_n119 = (UI_ComboBox)GetChildAt(20);
			m_n121 = (UI_Checkbox)GetChildAt(21);
			m_n123 = (UI_Button)GetChildAt(22);
			m_n124 = (UI_ComboBox)GetChildAt(23);
			m_n125 = (UI_Checkbox)GetChildAt(24);
			m_n133 = (UI_ComboBox)GetChildAt(25);
			m_n127 = (UI_Checkbox)GetChildAt(26);
			m_n130 = (UI_Checkbox)GetChildAt(27);
			m_n129 = (UI_Checkbox)GetChildAt(28);
			m_n112 = (GTextInput)GetChildAt(29);
		}
	}
}
