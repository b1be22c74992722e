/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowBug : GComponent
    {
        /// <summary>
        /// m_Mode is controller 0, which is counted apart from children.
        /// </summary>
        public Controller m_Mode;
        public UI_WindowFrame m_frame;
        public GTextInput m_n97;
        public GTextInput m_n98;
        /// <summary>
        /// The three text inputs take child indices 1 to 3, in the order m_n97, m_n98, m_nLIanxi.
        /// </summary>
        public GTextInput m_nLIanxi;
        public GButton m_n99;
        public GButton m_n100;

        public const string URL = "ui://0xrxw6g7pee8hb";

        public static UI_WindowBug CreateInstance()
        {
            return (UI_WindowBug)UIPackage.CreateObject("InGame", "WindowBug");
        }

        /// <summary>
        /// The frame is child 0 and the two buttons are children 4 and 5; the casts fail if the
        /// layout puts another type at any of these positions.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n97 = (GTextInput)GetChildAt(1);
            m_n98 = (GTextInput)GetChildAt(2);
            m_nLIanxi = (GTextInput)GetChildAt(3);
            m_n99 = (GButton)GetChildAt(4);
            m_n100 = (GButton)GetChildAt(5);
        }
    }
}
