/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Button component wrapper for NpcTreeNode with two controllers and one nested button, all
    /// bound by index when the component is built.
    /// </summary>
    public class UI_NpcTreeNode : GButton
    {
        public Controller m_Mode;
        public Controller m_Sex;
        public GButton m_n11;

        public const string URL = "ui://0xrxw6g7fuvb3n";

        public static UI_NpcTreeNode CreateInstance()
        {
            return (UI_NpcTreeNode)UIPackage.CreateObject("InGame", "NpcTreeNode");
        }

        /// <summary>
        /// The base call must run first so that controller indices 0 and 1 and child index 0 exist.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_Sex = GetControllerAt(1);
            m_n11 = (GButton)GetChildAt(0);
        }
    }
}
