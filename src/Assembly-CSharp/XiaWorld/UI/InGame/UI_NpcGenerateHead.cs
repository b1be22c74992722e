/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NpcGenerateHead : GButton
    {
        public const string URL = "ui://0xrxw6g7jnizji";

        public static UI_NpcGenerateHead CreateInstance()
        {
            return (UI_NpcGenerateHead)UIPackage.CreateObject("InGame", "NpcGenerateHead");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
