/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_TreeLine : GComponent
    {
        public Controller m_Arraw;

        public const string URL = "ui://0xrxw6g7cfyni8";

        public static UI_TreeLine CreateInstance()
        {
            return (UI_TreeLine)UIPackage.CreateObject("InGame", "TreeLine");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Arraw = GetControllerAt(0);
        }
    }
}
