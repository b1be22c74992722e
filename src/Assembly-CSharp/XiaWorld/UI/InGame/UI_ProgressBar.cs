/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ProgressBar : GProgressBar
    {
        public Controller m_Dir;
        public GProgressBar m_Flag;

        public const string URL = "ui://0xrxw6g7hdhl1h";

        public static UI_ProgressBar CreateInstance()
        {
            return (UI_ProgressBar)UIPackage.CreateObject("InGame", "ProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Dir = GetControllerAt(0);
            m_Flag = (GProgressBar)GetChildAt(0);
        }
    }
}
