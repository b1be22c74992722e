/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_panel_Gong : GLabel
    {
        /// <summary>
        /// m_Mode, m_Select and m_lock are controllers 0 to 2, counted separately from the nine
        /// children.
        /// </summary>
        public Controller m_Mode;
        public Controller m_Select;
        public Controller m_lock;
        public GButton m_n0;
        public UI_TxtFive m_element;
        public GTextField m_desc;
        public GList m_stages;
        public GButton m_n39;
        public GTextField m_n40;
        public GImage m_n48;
        /// <summary>
        /// The two graph children are the last ones, at indices 7 and 8, after the button, element,
        /// description, stage list, second button, text field and image.
        /// </summary>
        public GGraph m_FiveBaseNpc;
        public GGraph m_FiveBaseUnder;

        public const string URL = "ui://0xrxw6g77xkaay";

        public static UI_panel_Gong CreateInstance()
        {
            return (UI_panel_Gong)UIPackage.CreateObject("InGame", "panel_Gong");
        }

        /// <summary>
        /// The base runs first, then fields are bound by position; a reordered layout or a changed
        /// child type makes a cast here throw.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_Select = GetControllerAt(1);
            m_lock = GetControllerAt(2);
            m_n0 = (GButton)GetChildAt(0);
            m_element = (UI_TxtFive)GetChildAt(1);
            m_desc = (GTextField)GetChildAt(2);
            m_stages = (GList)GetChildAt(3);
            m_n39 = (GButton)GetChildAt(4);
            m_n40 = (GTextField)GetChildAt(5);
            m_n48 = (GImage)GetChildAt(6);
            m_FiveBaseNpc = (GGraph)GetChildAt(7);
            m_FiveBaseUnder = (GGraph)GetChildAt(8);
        }
    }
}
