/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Typed view of the NpcInfo component, holding its controllers and children in fields so
    /// callers need no lookups. Several fields use panel types from this document, such as
    /// UI_NpcHealthPanel, UI_Panel_NpcMood, UI_Panel_NpcFavour and UI_NpcPracticePanel.
    /// </summary>
    public class UI_NpcInfo : GComponent
    {
        public Controller m_Mode;
        public Controller m_SizeMode;
        public UI_WindowFrame m_frame;
        public GList m_NpcInfoBnts;
        public UI_npctitle_lable m_npctitle;
        public UI_panel_NpcInfo m_NpcInfo;
        public UI_Panel_NpcMood m_n116;
        public UI_Panel_NpcFavour m_n121;
        public UI_NpcHealthPanel m_Heath;
        public UI_WindowEquip m_equpt;
        public UI_NpcPracticePanel m_Practice;
        public GGroup m_AllProperty;
        public GList m_ps;
        public GGroup m_Drug;
        public GList m_drugList;
        public GGroup m_AllRelation;
        public GList m_rs;
        public GButton m_n133;
        public GButton m_n134;
        public GButton m_n142;
        public GImage m_n144;
        public GButton m_n149;

        public const string URL = "ui://0xrxw6g7jq2v2h";

        /// <summary>
        /// The cast holds only if the InGame package builds its NpcInfo item as this class.
        /// </summary>
        public static UI_NpcInfo CreateInstance()
        {
            return (UI_NpcInfo)UIPackage.CreateObject("InGame", "NpcInfo");
        }

        /// <summary>
        /// Binds by position after the base call has built the children. Controllers and children
        /// are counted apart, so m_Mode is controller 0 while m_frame is child 0. Reordering
        /// children breaks this: a type change throws InvalidCastException, while a swap between
        /// like types, such as the lists at 1, 10, 12 and 14, binds the wrong child without error.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_SizeMode = GetControllerAt(1);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_NpcInfoBnts = (GList)GetChildAt(1);
            m_npctitle = (UI_npctitle_lable)GetChildAt(2);
            m_NpcInfo = (UI_panel_NpcInfo)GetChildAt(3);
            m_n116 = (UI_Panel_NpcMood)GetChildAt(4);
            m_n121 = (UI_Panel_NpcFavour)GetChildAt(5);
            m_Heath = (UI_NpcHealthPanel)GetChildAt(6);
            m_equpt = (UI_WindowEquip)GetChildAt(7);
            m_Practice = (UI_NpcPracticePanel)GetChildAt(8);
            m_AllProperty = (GGroup)GetChildAt(9);
            m_ps = (GList)GetChildAt(10);
            m_Drug = (GGroup)GetChildAt(11);
            m_drugList = (GList)GetChildAt(12);
            m_AllRelation = (GGroup)GetChildAt(13);
            m_rs = (GList)GetChildAt(14);
            m_n133 = (GButton)GetChildAt(15);
            m_n134 = (GButton)GetChildAt(16);
            m_n142 = (GButton)GetChildAt(17);
            m_n144 = (GImage)GetChildAt(18);
            m_n149 = (GButton)GetChildAt(19);
        }
    }
}
