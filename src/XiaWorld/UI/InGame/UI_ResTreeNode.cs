/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ResTreeNode : GButton
    {
        public Controller m_button;
        public GImage m_n17;
        public GGraph m_indent;
        public UI_TreeTriangle m_expandButton;
        public GTextField m_title;
        public GImage m_n13;
        public GImage m_n14;
        public GLoader m_icon;
        public GGroup m_n16;

        public const string URL = "ui://0xrxw6g7j9ml9c";

        public static UI_ResTreeNode CreateInstance()
        {
            // Creates "ResTreeNode" from the "InGame" package; the cast throws if the item yields
            // another type.
            return (UI_ResTreeNode)UIPackage.CreateObject("InGame", "ResTreeNode");
        }

        public override void ConstructFromXML(XML xml)
        {
            // Runs first so the controller and the eight children exist before the indexed
            // lookups.
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n17 = (GImage)GetChildAt(0);
            m_indent = (GGraph)GetChildAt(1);
            // Child 2 must be a UI_TreeTriangle instance, else this cast throws.
            m_expandButton = (UI_TreeTriangle)GetChildAt(2);
            m_title = (GTextField)GetChildAt(3);
            m_n13 = (GImage)GetChildAt(4);
            m_n14 = (GImage)GetChildAt(5);
            m_icon = (GLoader)GetChildAt(6);
            // The last index is 7, so the component needs at least eight children in this order.
            m_n16 = (GGroup)GetChildAt(7);
        }
    }
}
