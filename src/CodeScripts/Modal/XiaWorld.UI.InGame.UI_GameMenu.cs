/*
 * Binds the game menu component by index after the base class builds it from the package XML: two
 * controllers, forty-two children and three transitions. CreateInstance returns the constructed
 * object, and callers then reach its buttons, lists, groups and text through these fields.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GameMenu: FairyGUI.GComponent
	{
		/// <summary>
		/// Controllers sit in their own list, numbered from 0 independently of children and
		/// transitions.
		/// </summary>
		public FairyGUI.Controller m_Mode;
		public FairyGUI.Controller m_Update;
		public FairyGUI.GGraph m_BGHelper;
		public FairyGUI.GLoader m_n1;
		public UI_WindowFrame m_bbg;
		public UI_ComboBox m_n15;
		public UI_ComboBox m_n16;
		public UI_Button m_n17;
		public FairyGUI.GGraph m_n45;
		public UI_Button m_n59;
		public UI_WindowFrame m_bbg2;
		public FairyGUI.GTextField m_n53;
		public FairyGUI.GGroup m_n54;
		public UI_Checkbox m_n35;
		public UI_Checkbox m_n35_2;
		public FairyGUI.GGroup m_begin;
		public UI_MainMenuBnt m_n6;
		public UI_MainMenuBnt m_n8;
		public UI_MainMenuBnt m_n10;
		public UI_MainMenuBnt m_n32;
		public UI_MainMenuBnt m_n64;
		public UI_MainMenuBnt m_n67;
		public FairyGUI.GGroup m_n19;
		public UI_WindowFrame m_loadbg;
		public FairyGUI.GImage m_n23;
		public FairyGUI.GList m_n22;
		public UI_Button m_n24;
		public FairyGUI.GGroup m_load;
		public FairyGUI.GTextField m_banben;
		public UI_Button m_n26;
		public UI_WindowFrame m_updatebg;
		public UI_RichTextHelp m_n28;
		public FairyGUI.GGroup m_UpdatePanel;
		public FairyGUI.GTextField m_new;
		public UI_WndBnt_Menu m_n12;
		public UI_WndBnt_Menu m_n46;
		public UI_WndBnt_Menu m_n36;
		public FairyGUI.GTextField m_n61;
		public FairyGUI.GGraph m_n38;
		public FairyGUI.GTextField m_n40;
		public FairyGUI.GImage m_n42;
		public FairyGUI.GTextField m_n43;
		public FairyGUI.GGroup m_Desc;
		public UI_Bnt_Saving m_saving;
		/// <summary>
		/// Transitions form a third index space. m_t0 through m_t2 are transitions 0 to 2, bound
		/// after all children.
		/// </summary>
		public FairyGUI.Transition m_t0;
		public FairyGUI.Transition m_t1;
		public FairyGUI.Transition m_t2;
		public const string URL = "ui://0xrxw6g7yfwmbr";

		public static UI_GameMenu CreateInstance()
		{
			return (UI_GameMenu)FairyGUI.UIPackage.CreateObject("InGame", "GameMenu");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			// This call must come first, because it creates the children, controllers and
			// transitions that every GetChildAt, GetControllerAt and GetTransitionAt call below
			// reads.
			base.ConstructFromXML(xml);

			m_Mode = this.GetControllerAt(0);
			m_Update = this.GetControllerAt(1);
			// Each cast throws InvalidCastException if the layout places a different type at that
			// index. The order here must therefore follow the layout's child order exactly.
			m_BGHelper = (FairyGUI.GGraph)this.GetChildAt(0);
			m_n1 = (FairyGUI.GLoader)this.GetChildAt(1);
			m_bbg = (UI_WindowFrame)this.GetChildAt(2);
			m_n15 = (UI_ComboBox)this.GetChildAt(3);
			m_n16 = (UI_ComboBox)this.GetChildAt(4);
			m_n17 = (UI_Button)this.GetChildAt(5);
			m_n45 = (FairyGUI.GGraph)this.GetChildAt(6);
			m_n59 = (UI_Button)this.GetChildAt(7);
			m_bbg2 = (UI_WindowFrame)this.GetChildAt(8);
			m_n53 = (FairyGUI.GTextField)this.GetChildAt(9);
			m_n54 = (FairyGUI.GGroup)this.GetChildAt(10);
			// m_n35 and m_n35_2 are two checkboxes at the consecutive indices 11 and 12.
			m_n35 = (UI_Checkbox)this.GetChildAt(11);
			m_n35_2 = (UI_Checkbox)this.GetChildAt(12);
			m_begin = (FairyGUI.GGroup)this.GetChildAt(13);
			// The six UI_MainMenuBnt buttons fill indices 14 to 19 in a row, followed by the group
			// at index 20.
			m_n6 = (UI_MainMenuBnt)this.GetChildAt(14);
			m_n8 = (UI_MainMenuBnt)this.GetChildAt(15);
			m_n10 = (UI_MainMenuBnt)this.GetChildAt(16);
			m_n32 = (UI_MainMenuBnt)this.GetChildAt(17);
			m_n64 = (UI_MainMenuBnt)this.GetChildAt(18);
			m_n67 = (UI_MainMenuBnt)this.GetChildAt(19);
			m_n19 = (FairyGUI.GGroup)this.GetChildAt(20);
			m_loadbg = (UI_WindowFrame)this.GetChildAt(21);
			m_n23 = (FairyGUI.GImage)this.GetChildAt(22);
			m_n22 = (FairyGUI.GList)this.GetChildAt(23);
			m_n24 = (UI_Button)this.GetChildAt(24);
			m_load = (FairyGUI.GGroup)this.GetChildAt(25);
			m_banben = (FairyGUI.GTextField)this.GetChildAt(26);
			m_n26 = (UI_Button)this.GetChildAt(27);
			m_updatebg = (UI_WindowFrame)this.GetChildAt(28);
			m_n28 = (UI_RichTextHelp)this.GetChildAt(29);
			m_UpdatePanel = (FairyGUI.GGroup)this.GetChildAt(30);
			m_new = (FairyGUI.GTextField)this.GetChildAt(31);
			// Three UI_WndBnt_Menu buttons occupy indices 32 to 34.
			m_n12 = (UI_WndBnt_Menu)this.GetChildAt(32);
			m_n46 = (UI_WndBnt_Menu)this.GetChildAt(33);
			m_n36 = (UI_WndBnt_Menu)this.GetChildAt(34);
			m_n61 = (FairyGUI.GTextField)this.GetChildAt(35);
			m_n38 = (FairyGUI.GGraph)this.GetChildAt(36);
			m_n40 = (FairyGUI.GTextField)this.GetChildAt(37);
			m_n42 = (FairyGUI.GImage)this.GetChildAt(38);
			m_n43 = (FairyGUI.GTextField)this.GetChildAt(39);
			m_Desc = (FairyGUI.GGroup)this.GetChildAt(40);
			// m_saving is the last child, at index 41, so adding a child anywhere before it shifts
			// its index.
			m_saving = (UI_Bnt_Saving)this.GetChildAt(41);
			m_t0 = this.GetTransitionAt(0);
			m_t1 = this.GetTransitionAt(1);
			m_t2 = this.GetTransitionAt(2);
		}
	}
}
