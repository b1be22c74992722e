/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Com_Fengshui : GComponent
    {
        public Controller m_Fs;

        public const string URL = "ui://0xrxw6g7dfsa4x";

        public static UI_Com_Fengshui CreateInstance()
        {
            return (UI_Com_Fengshui)UIPackage.CreateObject("InGame", "Com_Fengshui");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Fs = GetControllerAt(0);
        }
    }
}
