/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_buildType : GButton
    {
        public const string URL = "ui://0xrxw6g7qah58x";

        public static UI_bnt_buildType CreateInstance()
        {
            return (UI_bnt_buildType)UIPackage.CreateObject("InGame", "bnt_buildType");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
