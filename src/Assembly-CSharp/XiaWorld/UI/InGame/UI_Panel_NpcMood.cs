/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Panel_NpcMood : GComponent
    {
        public GTextField m_value;
        public GList m_n1;

        public const string URL = "ui://0xrxw6g7do0z3f";

        public static UI_Panel_NpcMood CreateInstance()
        {
            return (UI_Panel_NpcMood)UIPackage.CreateObject("InGame", "Panel_NpcMood");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_value = (GTextField)GetChildAt(0);
            m_n1 = (GList)GetChildAt(1);
        }
    }
}
