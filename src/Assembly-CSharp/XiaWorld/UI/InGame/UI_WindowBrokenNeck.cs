/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowBrokenNeck : GComponent
    {
        /// <summary>
        /// Controllers are looked up by controller index, a sequence separate from child indices,
        /// so m_Mode, m_A and m_Select are controllers 0, 1 and 2.
        /// </summary>
        public Controller m_Mode;
        public Controller m_A;
        public Controller m_Select;
        public UI_WindowFrame m_frame;
        public GTextField m_neckname;
        /// <summary>
        /// A group is itself a child in the index list, so m_neckdesc, m_NeedRes and m_NeedItem
        /// take child slots 2, 7 and 9 between the other objects.
        /// </summary>
        public GGroup m_neckdesc;
        /// <summary>
        /// m_element and m_cloudelement are two separate UI_TxtFive instances, and each binds its
        /// own m_Fouls controller in its own ConstructFromXML.
        /// </summary>
        public UI_TxtFive m_element;
        public UI_TxtFive m_cloudelement;
        public GList m_ps;
        public GList m_keyps;
        public GGroup m_NeedRes;
        public GTextField m_rescost;
        public GGroup m_NeedItem;
        public GList m_itemcost;
        public GTextField m_time;
        public GTextField m_n153;
        public GTextField m_n175;
        public GImage m_n217;
        public GProgressBar m_n222;
        public GButton m_n226;
        public GButton m_n145;
        public GButton m_n223;
        public GButton m_cancel;

        public const string URL = "ui://0xrxw6g7jr2h3l";

        public static UI_WindowBrokenNeck CreateInstance()
        {
            return (UI_WindowBrokenNeck)UIPackage.CreateObject("InGame", "WindowBrokenNeck");
        }

        /// <summary>
        /// Three controllers and twenty children are bound here, child indices 0 to 19; a layout
        /// with fewer children makes GetChildAt fail at the first missing index.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_A = GetControllerAt(1);
            m_Select = GetControllerAt(2);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_neckname = (GTextField)GetChildAt(1);
            m_neckdesc = (GGroup)GetChildAt(2);
            m_element = (UI_TxtFive)GetChildAt(3);
            m_cloudelement = (UI_TxtFive)GetChildAt(4);
            m_ps = (GList)GetChildAt(5);
            m_keyps = (GList)GetChildAt(6);
            m_NeedRes = (GGroup)GetChildAt(7);
            m_rescost = (GTextField)GetChildAt(8);
            m_NeedItem = (GGroup)GetChildAt(9);
            m_itemcost = (GList)GetChildAt(10);
            m_time = (GTextField)GetChildAt(11);
            m_n153 = (GTextField)GetChildAt(12);
            m_n175 = (GTextField)GetChildAt(13);
            m_n217 = (GImage)GetChildAt(14);
            m_n222 = (GProgressBar)GetChildAt(15);
            m_n226 = (GButton)GetChildAt(16);
            m_n145 = (GButton)GetChildAt(17);
            m_n223 = (GButton)GetChildAt(18);
            m_cancel = (GButton)GetChildAt(19);
        }
    }
}
