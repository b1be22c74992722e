/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bagua : GButton
    {
        public Controller m_Fs;

        public const string URL = "ui://0xrxw6g7gtsug4";

        public static UI_Bagua CreateInstance()
        {
            return (UI_Bagua)UIPackage.CreateObject("InGame", "Bagua");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Fs = GetControllerAt(0);
        }
    }
}
