/*
 * Gives typed access to the InGame WindowGameMain component, the largest layout here. It has one
 * controller, forty-one children and one transition. CreateInstance builds it through the package,
 * and ConstructFromXML runs as part of that build. ConstructFromXML first lets the base create
 * every child from the XML, then stores each child in a field by its position. Many children are
 * themselves typed component classes, so their own fields are bound before this class reads them.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowGameMain : FairyGUI.GComponent
    {
        public FairyGUI.Controller m_TopShow;
        public FairyGUI.GList m_TopMenu;
        public FairyGUI.GList m_lisNpcs;
        public FairyGUI.GList m_gameplay;
        public FairyGUI.GTextField m_n32;
        public FairyGUI.GImage m_pauseicon;
        public UI_Panel_HeadMsg m_HeadMsg;
        public UI_Bagua m_guanxing;
        public UI_TimePanel m_Clock;
        public FairyGUI.GImage m_n44;
        public FairyGUI.GTextField m_n43;
        public FairyGUI.GTextField m_n99;
        public FairyGUI.GGroup m_n60;
        public FairyGUI.GImage m_n93;
        public FairyGUI.GList m_task;
        public FairyGUI.GTextField m_n98;
        public FairyGUI.GGroup m_n94;
        public FairyGUI.GList m_weathers;
        public UI_sesson m_sesson;
        public FairyGUI.GList m_msg;
        public FairyGUI.GTextField m_n100;
        public UI_WndBnt_MenuBuild m_buildbnt;
        public UI_Button_iconOnly m_ShowElement;
        public UI_GameMainList m_MainList;
        public FairyGUI.GImage m_n67;
        public FairyGUI.GList m_cmds;
        public FairyGUI.GGroup m_n70;
        public UI_MessageWindowBox m_n108;
        public UI_panel_resneed m_ResNeed;
        public UI_Panel_ThingInfo m_thinginfo;
        public UI_FiveElement m_n79;
        public UI_PanelTeach m_TeachPanel;
        public UI_fengshuiView m_ElementShow;
        public FairyGUI.GTextField m_n90;
        public FairyGUI.GList m_MainMenu;
        public UI_panel_Res m_resfull;
        public UI_MiniMap m_n102;
        public UI_WndBnt_Menu m_n103;
        public FairyGUI.GImage m_n104;
        public FairyGUI.GList m_buildmenulist;
        public FairyGUI.GGroup m_buildmenu;
        public UI_Bnt_Saving m_saving;
        public FairyGUI.Transition m_t0;

        public const string URL = "ui://0xrxw6g7el231y";

        public static UI_WindowGameMain CreateInstance()
        {
            // The cast needs the WindowGameMain item to be mapped to this class; without that
            // mapping CreateObject returns a plain GComponent and the cast throws.
            return (UI_WindowGameMain)FairyGUI.UIPackage.CreateObject("InGame", "WindowGameMain");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // This must run first: until the base has read the XML, the component has no children
            // or controllers, and the lookups below would find nothing.
            base.ConstructFromXML(xml);

            // Controllers use their own index sequence, separate from children. Index 0 here is
            // the first and only controller, and code can switch its pages through selectedIndex.
            m_TopShow = GetControllerAt(0);
            // Indexes run 0 to 40 in display order, so a higher index draws above a lower one. For
            // example, m_saving at 40 is drawn above everything else listed here.
            m_TopMenu = (FairyGUI.GList)GetChildAt(0);
            m_lisNpcs = (FairyGUI.GList)GetChildAt(1);
            m_gameplay = (FairyGUI.GList)GetChildAt(2);
            m_n32 = (FairyGUI.GTextField)GetChildAt(3);
            m_pauseicon = (FairyGUI.GImage)GetChildAt(4);
            m_HeadMsg = (UI_Panel_HeadMsg)GetChildAt(5);
            m_guanxing = (UI_Bagua)GetChildAt(6);
            m_Clock = (UI_TimePanel)GetChildAt(7);
            m_n44 = (FairyGUI.GImage)GetChildAt(8);
            m_n43 = (FairyGUI.GTextField)GetChildAt(9);
            m_n99 = (FairyGUI.GTextField)GetChildAt(10);
            // Groups sit in the same index sequence as ordinary children. A group at 11 takes its
            // slot just like an image or a list does.
            m_n60 = (FairyGUI.GGroup)GetChildAt(11);
            m_n93 = (FairyGUI.GImage)GetChildAt(12);
            m_task = (FairyGUI.GList)GetChildAt(13);
            m_n98 = (FairyGUI.GTextField)GetChildAt(14);
            m_n94 = (FairyGUI.GGroup)GetChildAt(15);
            m_weathers = (FairyGUI.GList)GetChildAt(16);
            m_sesson = (UI_sesson)GetChildAt(17);
            m_msg = (FairyGUI.GList)GetChildAt(18);
            m_n100 = (FairyGUI.GTextField)GetChildAt(19);
            m_buildbnt = (UI_WndBnt_MenuBuild)GetChildAt(20);
            m_ShowElement = (UI_Button_iconOnly)GetChildAt(21);
            // Each cast checks the child's real type. If the layout places a different kind of
            // object at 22, this line throws instead of storing the wrong value.
            m_MainList = (UI_GameMainList)GetChildAt(22);
            m_n67 = (FairyGUI.GImage)GetChildAt(23);
            m_cmds = (FairyGUI.GList)GetChildAt(24);
            m_n70 = (FairyGUI.GGroup)GetChildAt(25);
            m_n108 = (UI_MessageWindowBox)GetChildAt(26);
            m_ResNeed = (UI_panel_resneed)GetChildAt(27);
            m_thinginfo = (UI_Panel_ThingInfo)GetChildAt(28);
            m_n79 = (UI_FiveElement)GetChildAt(29);
            m_TeachPanel = (UI_PanelTeach)GetChildAt(30);
            m_ElementShow = (UI_fengshuiView)GetChildAt(31);
            m_n90 = (FairyGUI.GTextField)GetChildAt(32);
            m_MainMenu = (FairyGUI.GList)GetChildAt(33);
            m_resfull = (UI_panel_Res)GetChildAt(34);
            m_n102 = (UI_MiniMap)GetChildAt(35);
            m_n103 = (UI_WndBnt_Menu)GetChildAt(36);
            m_n104 = (FairyGUI.GImage)GetChildAt(37);
            m_buildmenulist = (FairyGUI.GList)GetChildAt(38);
            m_buildmenu = (FairyGUI.GGroup)GetChildAt(39);
            m_saving = (UI_Bnt_Saving)GetChildAt(40);
            // The one transition is numbered apart from the children, so it is index 0 even though
            // forty-one children come before it.
            m_t0 = GetTransitionAt(0);
        }
    }
    #endregion
}
