/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NpcGenerate : GComponent
    {
        public const string URL = "ui://0xrxw6g7gzi126";

        public static UI_NpcGenerate CreateInstance()
        {
            return (UI_NpcGenerate)UIPackage.CreateObject("InGame", "NpcGenerate");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
