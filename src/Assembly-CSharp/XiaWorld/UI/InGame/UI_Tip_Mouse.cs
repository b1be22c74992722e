/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Tip_Mouse : GLabel
    {
        public const string URL = "ui://0xrxw6g7rvsk4r";

        public static UI_Tip_Mouse CreateInstance()
        {
            return (UI_Tip_Mouse)UIPackage.CreateObject("InGame", "Tip_Mouse");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
