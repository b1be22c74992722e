/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_FabaoSlider : GSlider
    {
        public const string URL = "ui://0xrxw6g7xdfl9x";

        public static UI_FabaoSlider CreateInstance()
        {
            return (UI_FabaoSlider)UIPackage.CreateObject("InGame", "FabaoSlider");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
