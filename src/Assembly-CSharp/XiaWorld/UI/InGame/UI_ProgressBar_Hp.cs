/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ProgressBar_Hp : GProgressBar
    {
        public const string URL = "ui://0xrxw6g7gtsug5";

        public static UI_ProgressBar_Hp CreateInstance()
        {
            return (UI_ProgressBar_Hp)UIPackage.CreateObject("InGame", "ProgressBar_Hp");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
