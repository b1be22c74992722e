/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntPlace_Npc : GButton
    {
        public const string URL = "ui://0xrxw6g7eb9i4n";

        public static UI_BntPlace_Npc CreateInstance()
        {
            return (UI_BntPlace_Npc)UIPackage.CreateObject("InGame", "BntPlace_Npc");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
