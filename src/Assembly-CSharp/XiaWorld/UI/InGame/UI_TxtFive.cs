/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_TxtFive : GComponent
    {
        public Controller m_Fouls;

        public const string URL = "ui://0xrxw6g7mgpdhe";

        public static UI_TxtFive CreateInstance()
        {
            return (UI_TxtFive)UIPackage.CreateObject("InGame", "TxtFive");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Fouls = GetControllerAt(0);
        }
    }
}
