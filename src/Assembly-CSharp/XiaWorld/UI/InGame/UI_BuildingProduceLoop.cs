/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BuildingProduceLoop : GButton
    {
        public GTextField m_counttxt;

        public const string URL = "ui://0xrxw6g77xkaav";

        public static UI_BuildingProduceLoop CreateInstance()
        {
            return (UI_BuildingProduceLoop)UIPackage.CreateObject("InGame", "BuildingProduceLoop");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_counttxt = (GTextField)GetChildAt(0);
        }
    }
}
