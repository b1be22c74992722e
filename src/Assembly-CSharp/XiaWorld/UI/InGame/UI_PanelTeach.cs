/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_PanelTeach : GLabel
    {
        public GTextField m_desc;
        public Transition m_Update;

        public const string URL = "ui://0xrxw6g7h1t8bx";

        public static UI_PanelTeach CreateInstance()
        {
            return (UI_PanelTeach)UIPackage.CreateObject("InGame", "PanelTeach");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_desc = (GTextField)GetChildAt(0);
            m_Update = GetTransitionAt(0);
        }
    }
}
