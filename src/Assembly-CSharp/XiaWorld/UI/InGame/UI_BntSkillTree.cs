/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Skill-tree node button with three controllers, an icon and eight UI_TreeLine children; every
    /// field stays null until ConstructFromXML runs.
    /// </summary>
    public class UI_BntSkillTree : GButton
    {
        public Controller m_Level;
        public Controller m_Mode;
        public Controller m_State;
        public GLoader m_icon;
        public UI_TreeLine m_B0;
        public UI_TreeLine m_B1;
        public UI_TreeLine m_B2;
        public UI_TreeLine m_B3;
        public UI_TreeLine m_S0;
        public UI_TreeLine m_S1;
        public UI_TreeLine m_S2;
        public UI_TreeLine m_S3;

        public const string URL = "ui://0xrxw6g7cfyni4";

        public static UI_BntSkillTree CreateInstance()
        {
            return (UI_BntSkillTree)UIPackage.CreateObject("InGame", "BntSkillTree");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers are read in the order Level, Mode, State; adding a controller ahead of
            // them in the editor shifts all three.
            m_Level = GetControllerAt(0);
            m_Mode = GetControllerAt(1);
            m_State = GetControllerAt(2);
            m_icon = (GLoader)GetChildAt(0);
            // Children 1 through 8 must be UI_TreeLine instances in the order B0 to B3, then S0 to
            // S3; a plain child at any of these indices makes its cast throw.
            m_B0 = (UI_TreeLine)GetChildAt(1);
            m_B1 = (UI_TreeLine)GetChildAt(2);
            m_B2 = (UI_TreeLine)GetChildAt(3);
            m_B3 = (UI_TreeLine)GetChildAt(4);
            m_S0 = (UI_TreeLine)GetChildAt(5);
            m_S1 = (UI_TreeLine)GetChildAt(6);
            m_S2 = (UI_TreeLine)GetChildAt(7);
            m_S3 = (UI_TreeLine)GetChildAt(8);
        }
    }
}
