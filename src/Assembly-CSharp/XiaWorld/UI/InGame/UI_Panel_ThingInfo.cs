/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Typed view of Panel_ThingInfo with three controllers and 44 children. The children include
    /// typed parts such as UI_ProgressBar, UI_Button_Atk, UI_Button_Target, UI_TxtFive and
    /// UI_Com_Fengshui.
    /// </summary>
    public class UI_Panel_ThingInfo : GComponent
    {
        public Controller m_Mode;
        public Controller m_ExInfo;
        public Controller m_Priority;
        public GComboBox m_Permission;
        public GTextField m_n12;
        public GTextField m_lvl;
        public GTextField m_count;
        public GTextField m_n35;
        public GTextField m_n102;
        public GProgressBar m_Hp;
        public GProgressBar m_zhuji;
        public GProgressBar m_lingvalue;
        public GProgressBar m_fabaoLing;
        public GProgressBar m_n39;
        /// <summary>
        /// m_n28 is the only UI_ProgressBar here; it is a progress bar that carries its own m_Dir
        /// controller and an inner m_Flag bar.
        /// </summary>
        public UI_ProgressBar m_n28;
        public GList m_NpcInfoBnts;
        public GList m_npcjineng;
        public GList m_cmdbnts;
        public GList m_magicbnts;
        public GList m_buffs;
        public GList m_n131;
        public GList m_n47;
        public GList m_Level;
        public GList m_Producelist;
        /// <summary>
        /// m_atk and m_def share UI_Button_Atk and sit at indices 21 and 22, so swapping them in
        /// the package would pass the casts and bind each field to the other button.
        /// </summary>
        public UI_Button_Atk m_atk;
        public UI_Button_Atk m_def;
        public GButton m_atkleave;
        public UI_Button_Target m_target;
        public GButton m_n24;
        public GButton m_n60;
        public GButton m_n109;
        public GButton m_n110;
        public GButton m_n112;
        public GButton m_n114;
        public UI_TxtFive m_n16;
        /// <summary>
        /// m_fengshui and m_Roomfengshui, at 32 and 33, share a type in the same way, so only their
        /// order tells them apart.
        /// </summary>
        public UI_Com_Fengshui m_fengshui;
        public UI_Com_Fengshui m_Roomfengshui;
        public GImage m_n130;
        /// <summary>
        /// Groups count as children too: m_RoomFengshuiGroup takes index 35 like any other child.
        /// </summary>
        public GGroup m_RoomFengshuiGroup;
        public GGroup m_MindState;
        /// <summary>
        /// m_NpcProgress at 37 is followed by a bar and two text fields at 38 to 40, all indexed in
        /// the same parent list rather than from 0 inside the group.
        /// </summary>
        public GGroup m_NpcProgress;
        public GProgressBar m_NpcProgressBar;
        public GTextField m_NpcProgressName;
        public GTextField m_NpcProgressValue;
        public GGroup m_fabao;
        public GGroup m_magicplane;
        public GGroup m_pra;

        public const string URL = "ui://0xrxw6g7snk12t";

        /// <summary>
        /// The cast holds only if the InGame package builds its Panel_ThingInfo item as this class.
        /// </summary>
        public static UI_Panel_ThingInfo CreateInstance()
        {
            return (UI_Panel_ThingInfo)UIPackage.CreateObject("InGame", "Panel_ThingInfo");
        }

        /// <summary>
        /// Runs after the base call has built the children; controllers 0 to 2 and children 0 to 43
        /// are then read in a fixed order. Any change to the child count or order in the package
        /// has to be mirrored here, because every field after the change point would shift by one.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_ExInfo = GetControllerAt(1);
            m_Priority = GetControllerAt(2);
            m_Permission = (GComboBox)GetChildAt(0);
            m_n12 = (GTextField)GetChildAt(1);
            m_lvl = (GTextField)GetChildAt(2);
            m_count = (GTextField)GetChildAt(3);
            m_n35 = (GTextField)GetChildAt(4);
            m_n102 = (GTextField)GetChildAt(5);
            m_Hp = (GProgressBar)GetChildAt(6);
            m_zhuji = (GProgressBar)GetChildAt(7);
            m_lingvalue = (GProgressBar)GetChildAt(8);
            m_fabaoLing = (GProgressBar)GetChildAt(9);
            m_n39 = (GProgressBar)GetChildAt(10);
            m_n28 = (UI_ProgressBar)GetChildAt(11);
            m_NpcInfoBnts = (GList)GetChildAt(12);
            m_npcjineng = (GList)GetChildAt(13);
            m_cmdbnts = (GList)GetChildAt(14);
            m_magicbnts = (GList)GetChildAt(15);
            m_buffs = (GList)GetChildAt(16);
            m_n131 = (GList)GetChildAt(17);
            m_n47 = (GList)GetChildAt(18);
            m_Level = (GList)GetChildAt(19);
            m_Producelist = (GList)GetChildAt(20);
            m_atk = (UI_Button_Atk)GetChildAt(21);
            m_def = (UI_Button_Atk)GetChildAt(22);
            m_atkleave = (GButton)GetChildAt(23);
            m_target = (UI_Button_Target)GetChildAt(24);
            m_n24 = (GButton)GetChildAt(25);
            m_n60 = (GButton)GetChildAt(26);
            m_n109 = (GButton)GetChildAt(27);
            m_n110 = (GButton)GetChildAt(28);
            m_n112 = (GButton)GetChildAt(29);
            m_n114 = (GButton)GetChildAt(30);
            m_n16 = (UI_TxtFive)GetChildAt(31);
            m_fengshui = (UI_Com_Fengshui)GetChildAt(32);
            m_Roomfengshui = (UI_Com_Fengshui)GetChildAt(33);
            m_n130 = (GImage)GetChildAt(34);
            m_RoomFengshuiGroup = (GGroup)GetChildAt(35);
            m_MindState = (GGroup)GetChildAt(36);
            m_NpcProgress = (GGroup)GetChildAt(37);
            m_NpcProgressBar = (GProgressBar)GetChildAt(38);
            m_NpcProgressName = (GTextField)GetChildAt(39);
            m_NpcProgressValue = (GTextField)GetChildAt(40);
            m_fabao = (GGroup)GetChildAt(41);
            m_magicplane = (GGroup)GetChildAt(42);
            m_pra = (GGroup)GetChildAt(43);
        }
    }
}
