/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Button component exposing three controllers and one text field by position.
    /// </summary>
    public class UI_NpcWorkCheckbox : GButton
    {
        public Controller m_HighLight;
        public Controller m_Love;
        public Controller m_VIP;
        public GTextField m_level;

        public const string URL = "ui://0xrxw6g7aigs2n";

        public static UI_NpcWorkCheckbox CreateInstance()
        {
            return (UI_NpcWorkCheckbox)UIPackage.CreateObject("InGame", "NpcWorkCheckbox");
        }

        /// <summary>
        /// m_HighLight, m_Love and m_VIP take controllers 0, 1 and 2. All three share one type, so
        /// reordering them in the package silently changes which field drives which state.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_HighLight = GetControllerAt(0);
            m_Love = GetControllerAt(1);
            m_VIP = GetControllerAt(2);
            m_level = (GTextField)GetChildAt(0);
        }
    }
}
