/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NpcHealthPanel : GComponent
    {
        public GTextField m_state;
        public GList m_n1;

        public const string URL = "ui://0xrxw6g7pkzn2i";

        public static UI_NpcHealthPanel CreateInstance()
        {
            return (UI_NpcHealthPanel)UIPackage.CreateObject("InGame", "NpcHealthPanel");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_state = (GTextField)GetChildAt(0);
            m_n1 = (GList)GetChildAt(1);
        }
    }
}
