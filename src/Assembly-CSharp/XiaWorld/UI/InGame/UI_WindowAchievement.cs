/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// The editor layout defines this window's children; the class adds no behaviour beyond binding
    /// them to typed fields.
    /// </summary>
    public class UI_WindowAchievement : GComponent
    {
        public UI_WindowFrame m_frame;
        public GList m_n32;
        public GList m_n36;
        public GButton m_n37;
        public GButton m_n38;

        public const string URL = "ui://0xrxw6g7ipulhr";

        public static UI_WindowAchievement CreateInstance()
        {
            return (UI_WindowAchievement)UIPackage.CreateObject("InGame", "WindowAchievement");
        }

        /// <summary>
        /// Each field is bound by child position, so field order must follow the child order in the
        /// layout; a changed order or type makes the cast throw.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n32 = (GList)GetChildAt(1);
            m_n36 = (GList)GetChildAt(2);
            m_n37 = (GButton)GetChildAt(3);
            m_n38 = (GButton)GetChildAt(4);
        }
    }
}
