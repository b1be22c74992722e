/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NpcPropertyPanel : GComponent
    {
        public const string URL = "ui://0xrxw6g7jq2v2a";

        public static UI_NpcPropertyPanel CreateInstance()
        {
            return (UI_NpcPropertyPanel)UIPackage.CreateObject("InGame", "NpcPropertyPanel");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
