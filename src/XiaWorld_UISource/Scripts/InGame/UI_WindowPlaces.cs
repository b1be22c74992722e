/*
 * Gives typed access to the InGame WindowPlaces component. It derives from GComponent rather than
 * GLabel, so it has no label title or icon behaviour of its own. ConstructFromXML lets the base
 * build thirty-seven children and one controller from the package XML, then caches each by
 * position. Many children are nested typed components, such as buttons, labels and the world-map
 * panel, and these come back with their own fields bound. The layout's groups occupy index slots
 * like any other child.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowPlaces : FairyGUI.GComponent
    {
        public FairyGUI.Controller m_miwen;
        public FairyGUI.GImage m_n72;
        public UI_panel_WorldMap m_map;
        public FairyGUI.GImage m_n40;
        public UI_GongNameLableBak m_name;
        public UI_WndBnt m_goexp;
        public UI_RichText m_desc;
        public FairyGUI.GTextField m_n44;
        public FairyGUI.GTextField m_school;
        public FairyGUI.GTextField m_n76;
        public FairyGUI.GTextField m_ling;
        public FairyGUI.GImage m_n78;
        public FairyGUI.GList m_n79;
        public UI_GongNameLableBak m_n81;
        public FairyGUI.GGroup m_chanchu;
        public UI_GongNameLableBak m_allunlock;
        public UI_Bnt_EnterBang m_n91;
        public FairyGUI.GImage m_n88;
        public FairyGUI.GGroup m_bang;
        public UI_WndBnt m_gostay;
        public FairyGUI.GGroup m_lilian;
        public UI_WindowCloseButton m_close;
        public FairyGUI.GImage m_n48;
        public FairyGUI.GTextField m_npcname;
        public UI_WndBnt m_callbacknpc;
        public FairyGUI.GTextField m_doing;
        public UI_ThingMagicButton m_tmjt;
        public UI_ThingMagicButton m_dxdf;
        public FairyGUI.GTextField m_dotime;
        public FairyGUI.GGroup m_npc;
        public FairyGUI.GImage m_n55;
        public FairyGUI.GList m_miwenlist;
        public FairyGUI.GGroup m_miwen_2;
        public UI_WndBnt2 m_bnt_miwen;
        public UI_WndBnt2 m_goexp2;
        public FairyGUI.GImage m_n74;
        public FairyGUI.GTextField m_title;
        public FairyGUI.GGroup m_n75;

        public const string URL = "ui://0xrxw6g7md4p4d";

        public static UI_WindowPlaces CreateInstance()
        {
            // The cast requires the WindowPlaces item to be mapped to this class; otherwise
            // CreateObject yields a plain component and the cast throws.
            return (UI_WindowPlaces)FairyGUI.UIPackage.CreateObject("InGame", "WindowPlaces");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // Runs first, because no child or controller exists until the base has read the XML.
            base.ConstructFromXML(xml);

            // This is the only controller, index 0, counted apart from the children.
            m_miwen = GetControllerAt(0);
            // Children run 0 to 36 in display order, so the image at 0 is drawn beneath the map at
            // 1 and everything after it.
            m_n72 = (FairyGUI.GImage)GetChildAt(0);
            m_map = (UI_panel_WorldMap)GetChildAt(1);
            m_n40 = (FairyGUI.GImage)GetChildAt(2);
            m_name = (UI_GongNameLableBak)GetChildAt(3);
            m_goexp = (UI_WndBnt)GetChildAt(4);
            m_desc = (UI_RichText)GetChildAt(5);
            m_n44 = (FairyGUI.GTextField)GetChildAt(6);
            m_school = (FairyGUI.GTextField)GetChildAt(7);
            m_n76 = (FairyGUI.GTextField)GetChildAt(8);
            m_ling = (FairyGUI.GTextField)GetChildAt(9);
            m_n78 = (FairyGUI.GImage)GetChildAt(10);
            m_n79 = (FairyGUI.GList)GetChildAt(11);
            m_n81 = (UI_GongNameLableBak)GetChildAt(12);
            // Groups share this sequence. The group at 13 sits between the label at 12 and the
            // label at 14, and adding or removing a group shifts every later index.
            m_chanchu = (FairyGUI.GGroup)GetChildAt(13);
            m_allunlock = (UI_GongNameLableBak)GetChildAt(14);
            m_n91 = (UI_Bnt_EnterBang)GetChildAt(15);
            m_n88 = (FairyGUI.GImage)GetChildAt(16);
            m_bang = (FairyGUI.GGroup)GetChildAt(17);
            m_gostay = (UI_WndBnt)GetChildAt(18);
            m_lilian = (FairyGUI.GGroup)GetChildAt(19);
            // The close button sits mid-list at 20, so children from 21 to 36 draw above it where
            // they overlap.
            m_close = (UI_WindowCloseButton)GetChildAt(20);
            m_n48 = (FairyGUI.GImage)GetChildAt(21);
            m_npcname = (FairyGUI.GTextField)GetChildAt(22);
            m_callbacknpc = (UI_WndBnt)GetChildAt(23);
            m_doing = (FairyGUI.GTextField)GetChildAt(24);
            // Two children with the same type sit at 25 and 26, so a swap in the layout would
            // still pass both casts but quietly exchange the two fields.
            m_tmjt = (UI_ThingMagicButton)GetChildAt(25);
            m_dxdf = (UI_ThingMagicButton)GetChildAt(26);
            m_dotime = (FairyGUI.GTextField)GetChildAt(27);
            m_npc = (FairyGUI.GGroup)GetChildAt(28);
            m_n55 = (FairyGUI.GImage)GetChildAt(29);
            m_miwenlist = (FairyGUI.GList)GetChildAt(30);
            m_miwen_2 = (FairyGUI.GGroup)GetChildAt(31);
            m_bnt_miwen = (UI_WndBnt2)GetChildAt(32);
            m_goexp2 = (UI_WndBnt2)GetChildAt(33);
            m_n74 = (FairyGUI.GImage)GetChildAt(34);
            m_title = (FairyGUI.GTextField)GetChildAt(35);
            // The last child, a group at 36, ends the sequence. No transitions are bound for this
            // component.
            m_n75 = (FairyGUI.GGroup)GetChildAt(36);
        }
    }
    #endregion
}
