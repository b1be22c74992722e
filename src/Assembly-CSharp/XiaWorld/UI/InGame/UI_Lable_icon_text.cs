/*
 * Button from the InGame package with one controller, a text field and a loader. CreateInstance
 * builds it, and ConstructFromXML fills the three fields after the base has built its content.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Lable_icon_text : GButton
    {
        public Controller m_Mode;
        public GTextField m_title;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g7snk12s";

        public static UI_Lable_icon_text CreateInstance()
        {
            return (UI_Lable_icon_text)UIPackage.CreateObject("InGame", "Lable_icon_text");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_title = (GTextField)GetChildAt(0);
            m_icon = (GLoader)GetChildAt(1);
        }
    }
}
