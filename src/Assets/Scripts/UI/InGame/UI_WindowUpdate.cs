/*
 * Typed binding for the WindowUpdate component of the InGame package. CreateInstance builds the
 * component, and ConstructFromXML binds one controller, 51 children in slots 0 to 50 and one
 * transition into the public fields. Every reader of these fields depends on that slot order
 * matching the component's child list exactly, so any change to the layout needs the indices here
 * renumbered to match.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowUpdate : GComponent
	{
		public Controller m_Mode;
		public UI_WindowFrame m_frame;
		public GImage m_n169;
		public GImage m_n161;
		public GImage m_n120;
		public UI_bnt_UpdateBig m_n113;
		public UI_bnt_UpdateBig m_n151;
		public UI_bnt_UpdateBig m_n152;
		public UI_bnt_UpdateBig m_n153;
		public GImage m_n130;
		public GTextField m_n131;
		public GImage m_n134;
		public GTextField m_n135;
		public GImage m_n121;
		public GTextField m_n122;
		public GGroup m_n137;
		public GImage m_n117;
		public GTextField m_n123;
		public GImage m_n145;
		public GTextField m_n146;
		public GImage m_n148;
		public GTextField m_n149;
		public UI_Button_iconOnly m_n154;
		public UI_Button_iconOnly m_n156;
		public UI_Button_iconOnly m_n157;
		public UI_Button_iconOnly m_n158;
		public UI_Button_iconOnly m_n159;
		public UI_Button_iconOnly m_n160;
		public UI_Button_iconOnly m_n181;
		public UI_Button_iconOnly m_n182;
		public UI_Button_iconOnly m_n183;
		public UI_Button_iconOnly m_n184;
		public UI_Button_iconOnly m_n185;
		public UI_Button_iconOnly m_n188;
		public UI_Button_iconOnly m_n189;
		public UI_Button_iconOnly m_n190;
		public UI_Button_iconOnly m_n191;
		public UI_Button_iconOnly m_n192;
		public UI_Button_iconOnly m_n193;
		public UI_Button_iconOnly m_n195;
		public UI_Button_iconOnly m_n196;
		public UI_Button_iconOnly m_n197;
		public UI_Button_iconOnly m_n198;
		public GTextField m_n202;
		public GGroup m_n171;
		public GImage m_n179;
		public UI_RichTextHelp m_n175;
		public GImage m_n172;
		public GTextField m_n173;
		public GGroup m_n174;
		public GGroup m_n180;
		public GList m_n168;
		public Transition m_t0;
		public const string URL = "ui://0xrxw6g7rseble";

		public UI_WindowUpdate()
		{
		}

		public static UI_WindowUpdate CreateInstance()
		{
			// The cast throws InvalidCastException if the returned object is not a
			// UI_WindowUpdate.
			return (UI_WindowUpdate)UIPackage.CreateObject("InGame", "WindowUpdate");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			// m_Mode is controller 0 and m_t0 is transition 0; those lists are counted apart from
			// the child slots.
			m_Mode = GetControllerAt(0);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n169 = (GImage)GetChildAt(1);
			m_n161 = (GImage)GetChildAt(2);
			m_n120 = (GImage)GetChildAt(3);
			// Four UI_bnt_UpdateBig buttons sit at slots 4 to 7, right after the frame and three
			// images.
			m_n113 = (UI_bnt_UpdateBig)GetChildAt(4);
			m_n151 = (UI_bnt_UpdateBig)GetChildAt(5);
			m_n152 = (UI_bnt_UpdateBig)GetChildAt(6);
			m_n153 = (UI_bnt_UpdateBig)GetChildAt(7);
			m_n130 = (GImage)GetChildAt(8);
			m_n131 = (GTextField)GetChildAt(9);
			m_n134 = (GImage)GetChildAt(10);
			m_n135 = (GTextField)GetChildAt(11);
			m_n121 = (GImage)GetChildAt(12);
			m_n122 = (GTextField)GetChildAt(13);
			// m_n137 is a group but still uses slot 14 in the shared child sequence, so the image
			// and text slots continue at 15.
			m_n137 = (GGroup)GetChildAt(14);
			m_n117 = (GImage)GetChildAt(15);
			m_n123 = (GTextField)GetChildAt(16);
			m_n145 = (GImage)GetChildAt(17);
			m_n146 = (GTextField)GetChildAt(18);
			m_n148 = (GImage)GetChildAt(19);
			m_n149 = (GTextField)GetChildAt(20);
			// Twenty-one UI_Button_iconOnly buttons fill slots 21 to 41 without gaps, while the
			// numbers in their names jump from 160 to 181 and from 193 to 195. The slot is
			// counted, not read from the name, so m_n181 is slot 27 and m_n198 slot 41.
			m_n154 = (UI_Button_iconOnly)GetChildAt(21);
			m_n156 = (UI_Button_iconOnly)GetChildAt(22);
			m_n157 = (UI_Button_iconOnly)GetChildAt(23);
			m_n158 = (UI_Button_iconOnly)GetChildAt(24);
			m_n159 = (UI_Button_iconOnly)GetChildAt(25);
			m_n160 = (UI_Button_iconOnly)GetChildAt(26);
			m_n181 = (UI_Button_iconOnly)GetChildAt(27);
			m_n182 = (UI_Button_iconOnly)GetChildAt(28);
			m_n183 = (UI_Button_iconOnly)GetChildAt(29);
			m_n184 = (UI_Button_iconOnly)GetChildAt(30);
			m_n185 = (UI_Button_iconOnly)GetChildAt(31);
			m_n188 = (UI_Button_iconOnly)GetChildAt(32);
			m_n189 = (UI_Button_iconOnly)GetChildAt(33);
			m_n190 = (UI_Button_iconOnly)GetChildAt(34);
			m_n191 = (UI_Button_iconOnly)GetChildAt(35);
			m_n192 = (UI_Button_iconOnly)GetChildAt(36);
			m_n193 = (UI_Button_iconOnly)GetChildAt(37);
			m_n195 = (UI_Button_iconOnly)GetChildAt(38);
			m_n196 = (UI_Button_iconOnly)GetChildAt(39);
			m_n197 = (UI_Button_iconOnly)GetChildAt(40);
			m_n198 = (UI_Button_iconOnly)GetChildAt(41);
			m_n202 = (GTextField)GetChildAt(42);
			// Groups m_n171, m_n174 and m_n180 take slots 43, 48 and 49, and the list m_n168 comes
			// last at slot 50.
			m_n171 = (GGroup)GetChildAt(43);
			m_n179 = (GImage)GetChildAt(44);
			m_n175 = (UI_RichTextHelp)GetChildAt(45);
			m_n172 = (GImage)GetChildAt(46);
			m_n173 = (GTextField)GetChildAt(47);
			m_n174 = (GGroup)GetChildAt(48);
			m_n180 = (GGroup)GetChildAt(49);
			m_n168 = (GList)GetChildAt(50);
			m_t0 = GetTransitionAt(0);
		}
	}
}
