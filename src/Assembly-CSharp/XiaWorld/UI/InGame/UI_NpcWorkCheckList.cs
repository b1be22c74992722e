/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Wraps the NpcWorkCheckList component: one controller, plus a list, a text field and a combo
    /// box taken by position.
    /// </summary>
    public class UI_NpcWorkCheckList : GComponent
    {
        public Controller m_Die;
        public GList m_n13;
        public GTextField m_n14;
        public GComboBox m_n17;

        public const string URL = "ui://0xrxw6g7aigs2o";

        public static UI_NpcWorkCheckList CreateInstance()
        {
            return (UI_NpcWorkCheckList)UIPackage.CreateObject("InGame", "NpcWorkCheckList");
        }

        /// <summary>
        /// Child indices 0 to 2 must keep the GList, GTextField, GComboBox order of the package
        /// item, or the matching cast throws.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Die = GetControllerAt(0);
            m_n13 = (GList)GetChildAt(0);
            m_n14 = (GTextField)GetChildAt(1);
            m_n17 = (GComboBox)GetChildAt(2);
        }
    }
}
