/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// List item button exposing one controller and two text fields by position.
    /// </summary>
    public class UI_RelationItem : GButton
    {
        public Controller m_Sex;
        public GTextField m_rname;
        public GTextField m_n22;

        public const string URL = "ui://0xrxw6g7n0ppic";

        public static UI_RelationItem CreateInstance()
        {
            return (UI_RelationItem)UIPackage.CreateObject("InGame", "RelationItem");
        }

        /// <summary>
        /// Controller 0 and children 0 and 1 must exist once the base call returns. m_rname and
        /// m_n22 are both GTextField, so the casts do not check their order.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Sex = GetControllerAt(0);
            m_rname = (GTextField)GetChildAt(0);
            m_n22 = (GTextField)GetChildAt(1);
        }
    }
}
