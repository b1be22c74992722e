/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Produce item button that binds two controllers and eight children, three of them components
    /// from the same package.
    /// </summary>
    public class UI_Bnt_ProduceItem : GButton
    {
        public Controller m_Del;
        public Controller m_SelectStuff;
        public GLoader m_icon;
        public GTextField m_count;
        public GImage m_loading;
        public UI_TxtFive m_Element;
        public UI_BuildingProduceLoop m_Loop;
        public UI_BuildingProduceBnt m_Stuff;
        public GButton m_Up;
        public GButton m_n14;

        public const string URL = "ui://0xrxw6g7hdhl1q";

        public static UI_Bnt_ProduceItem CreateInstance()
        {
            return (UI_Bnt_ProduceItem)UIPackage.CreateObject("InGame", "Bnt_ProduceItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Del = GetControllerAt(0);
            m_SelectStuff = GetControllerAt(1);
            // Child indices 0 to 7 must keep this order and these types in the editor layout.
            m_icon = (GLoader)GetChildAt(0);
            m_count = (GTextField)GetChildAt(1);
            m_loading = (GImage)GetChildAt(2);
            // Children 3 to 5 must be created as UI_TxtFive, UI_BuildingProduceLoop and
            // UI_BuildingProduceBnt instances; a plain GComponent or GButton at these indices
            // fails the cast.
            m_Element = (UI_TxtFive)GetChildAt(3);
            m_Loop = (UI_BuildingProduceLoop)GetChildAt(4);
            m_Stuff = (UI_BuildingProduceBnt)GetChildAt(5);
            // m_Up and m_n14 are typed as plain GButton, so any button subclass at indices 6 and 7
            // passes the cast.
            m_Up = (GButton)GetChildAt(6);
            m_n14 = (GButton)GetChildAt(7);
        }
    }
}
