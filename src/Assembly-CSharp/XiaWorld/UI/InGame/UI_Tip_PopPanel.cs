/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Popup component exposing one controller and eleven children: text fields, two progress bars,
    /// a UI_TxtFive and a UI_Com_Fengshui.
    /// </summary>
    public class UI_Tip_PopPanel : GComponent
    {
        public Controller m_Type;
        public GTextField m_n3;
        public GTextField m_ThingInfoTxt;
        public GTextField m_Desc;
        /// <summary>
        /// m_Hp at 3 and m_Ling at 5 are each followed by a text field, at 4 and 6; only those
        /// positions link a bar to its text.
        /// </summary>
        public GProgressBar m_Hp;
        public GTextField m_hptxt;
        public GProgressBar m_Ling;
        public GTextField m_lingtxt;
        public UI_TxtFive m_n8;
        public UI_Com_Fengshui m_fengshui;
        public GTextField m_n10;
        public GTextField m_n11;

        public const string URL = "ui://0xrxw6g7oip24a";

        public static UI_Tip_PopPanel CreateInstance()
        {
            return (UI_Tip_PopPanel)UIPackage.CreateObject("InGame", "Tip_PopPanel");
        }

        /// <summary>
        /// Binds controller 0 and children 0 to 10 after the base call. The seven GTextField
        /// children can be reordered in the package without a cast error, so their indices must be
        /// kept by hand.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Type = GetControllerAt(0);
            m_n3 = (GTextField)GetChildAt(0);
            m_ThingInfoTxt = (GTextField)GetChildAt(1);
            m_Desc = (GTextField)GetChildAt(2);
            m_Hp = (GProgressBar)GetChildAt(3);
            m_hptxt = (GTextField)GetChildAt(4);
            m_Ling = (GProgressBar)GetChildAt(5);
            m_lingtxt = (GTextField)GetChildAt(6);
            m_n8 = (UI_TxtFive)GetChildAt(7);
            m_fengshui = (UI_Com_Fengshui)GetChildAt(8);
            m_n10 = (GTextField)GetChildAt(9);
            m_n11 = (GTextField)GetChildAt(10);
        }
    }
}
