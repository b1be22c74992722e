/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Body_P : GComponent
    {
        public const string URL = "ui://0xrxw6g7b6zr9q";

        public static UI_Body_P CreateInstance()
        {
            return (UI_Body_P)UIPackage.CreateObject("InGame", "Body_P");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
