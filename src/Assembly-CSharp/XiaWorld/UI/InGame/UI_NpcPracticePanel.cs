/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Typed view of the NpcPracticePanel component, nested in UI_NpcInfo as m_Practice. It binds
    /// two controllers and 37 children, among them a UI_PracticeNeckFlag and eight
    /// UI_PracticeSpeedItem entries that each carry their own m_Mode controller.
    /// </summary>
    public class UI_NpcPracticePanel : GComponent
    {
        public Controller m_Mode;
        public Controller m_Neck;
        public GList m_FightPs;
        public GGroup m_Gold;
        public GProgressBar m_broken;
        public GGroup m_canwu;
        public UI_TxtFive m_gongelement;
        public GButton m_gongname;
        public GButton m_stagename;
        public GButton m_nextstage;
        public GTextField m_master;
        public GTextField m_masterrank;
        public GList m_mijis;
        public GList m_shufa;
        public UI_PracticeNeckFlag m_n106;
        public GTextField m_n119;
        public GTextField m_n125;
        public GTextField m_n126;
        public GProgressBar m_n127;
        public GButton m_n149;
        public GTextField m_n155;
        public GTextField m_n156;
        public GTextField m_n163;
        /// <summary>
        /// The eight speed items share one type, so moving them within the package raises no cast
        /// error; each field simply binds whatever item lands at its index.
        /// </summary>
        public UI_PracticeSpeedItem m_n208;
        public UI_PracticeSpeedItem m_n209;
        public UI_PracticeSpeedItem m_n210;
        public UI_PracticeSpeedItem m_n211;
        public UI_PracticeSpeedItem m_n212;
        public UI_PracticeSpeedItem m_n213;
        public UI_PracticeSpeedItem m_n215;
        /// <summary>
        /// m_n259 is declared here and bound at index 28, ahead of m_n226 at 29, so the numbers in
        /// the names do not follow child order.
        /// </summary>
        public UI_PracticeSpeedItem m_n259;
        public GImage m_n226;
        public GButton m_n249;
        public GImage m_n251;
        public GButton m_n261;
        public GButton m_n262;
        public GTextField m_prank;
        public GTextField m_tianqian;
        public GProgressBar m_zhuji;

        public const string URL = "ui://0xrxw6g7shy138";

        /// <summary>
        /// The cast holds only if the InGame package builds its NpcPracticePanel item as this
        /// class.
        /// </summary>
        public static UI_NpcPracticePanel CreateInstance()
        {
            return (UI_NpcPracticePanel)UIPackage.CreateObject("InGame", "NpcPracticePanel");
        }

        /// <summary>
        /// Order matters: base.ConstructFromXML creates the child and controller lists, and only
        /// then can GetChildAt and GetControllerAt read them. Each index is fixed, so adding or
        /// removing a child shifts every later field. For example, after inserting a child at 0,
        /// index 1 would hold the old GList, and the cast to GGroup for m_Gold would throw
        /// InvalidCastException.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_Neck = GetControllerAt(1);
            m_FightPs = (GList)GetChildAt(0);
            m_Gold = (GGroup)GetChildAt(1);
            m_broken = (GProgressBar)GetChildAt(2);
            m_canwu = (GGroup)GetChildAt(3);
            m_gongelement = (UI_TxtFive)GetChildAt(4);
            m_gongname = (GButton)GetChildAt(5);
            m_stagename = (GButton)GetChildAt(6);
            m_nextstage = (GButton)GetChildAt(7);
            m_master = (GTextField)GetChildAt(8);
            m_masterrank = (GTextField)GetChildAt(9);
            m_mijis = (GList)GetChildAt(10);
            m_shufa = (GList)GetChildAt(11);
            m_n106 = (UI_PracticeNeckFlag)GetChildAt(12);
            m_n119 = (GTextField)GetChildAt(13);
            m_n125 = (GTextField)GetChildAt(14);
            m_n126 = (GTextField)GetChildAt(15);
            m_n127 = (GProgressBar)GetChildAt(16);
            m_n149 = (GButton)GetChildAt(17);
            m_n155 = (GTextField)GetChildAt(18);
            m_n156 = (GTextField)GetChildAt(19);
            m_n163 = (GTextField)GetChildAt(20);
            m_n208 = (UI_PracticeSpeedItem)GetChildAt(21);
            m_n209 = (UI_PracticeSpeedItem)GetChildAt(22);
            m_n210 = (UI_PracticeSpeedItem)GetChildAt(23);
            m_n211 = (UI_PracticeSpeedItem)GetChildAt(24);
            m_n212 = (UI_PracticeSpeedItem)GetChildAt(25);
            m_n213 = (UI_PracticeSpeedItem)GetChildAt(26);
            m_n215 = (UI_PracticeSpeedItem)GetChildAt(27);
            m_n259 = (UI_PracticeSpeedItem)GetChildAt(28);
            m_n226 = (GImage)GetChildAt(29);
            m_n249 = (GButton)GetChildAt(30);
            m_n251 = (GImage)GetChildAt(31);
            m_n261 = (GButton)GetChildAt(32);
            m_n262 = (GButton)GetChildAt(33);
            m_prank = (GTextField)GetChildAt(34);
            m_tianqian = (GTextField)GetChildAt(35);
            m_zhuji = (GProgressBar)GetChildAt(36);
        }
    }
}
