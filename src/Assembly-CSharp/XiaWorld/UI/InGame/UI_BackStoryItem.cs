/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BackStoryItem : GButton
    {
        public const string URL = "ui://0xrxw6g7lfk7a6";

        public static UI_BackStoryItem CreateInstance()
        {
            return (UI_BackStoryItem)UIPackage.CreateObject("InGame", "BackStoryItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
