/*
 * Gives typed access to the InGame WindowSchool component: two controllers and forty-one children,
 * cached by position after the base builds them from the package XML. Groups sit in the same index
 * sequence as the images, lists and nested components around them. Nested typed children such as
 * the frame, checkboxes and labels arrive with their own fields bound.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowSchool : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.Controller m_Show;
        public FairyGUI.GList m_Head;
        public UI_WindowFrame m_frame;
        public UI_WndBnt2 m_create;
        public FairyGUI.GTextField m_createtip;
        public FairyGUI.GGroup m_CreateView;
        public UI_GongNameLableBak m_n104;
        public UI_Button_iconOnly m_n103;
        public FairyGUI.GGroup m_gongGroup;
        public FairyGUI.GImage m_n34;
        public UI_Checkbox m_n32;
        public FairyGUI.GList m_n31;
        public FairyGUI.GGroup m_n35;
        public FairyGUI.GImage m_n105;
        public FairyGUI.GImage m_n92;
        public UI_Com_Fengshui m_n87;
        public UI_GongNameLableBak m_n94;
        public FairyGUI.GImage m_n107;
        public UI_SchoolBall m_n81;
        public UI_GongNameLableBak m_n110;
        public UI_GongNameLableBak m_n95;
        public UI_ScoreBG m_n98;
        public FairyGUI.GTextField m_n97;
        public FairyGUI.GList m_FightPs;
        public FairyGUI.GGroup m_Base;
        public UI_Checkbox m_n115;
        public FairyGUI.GImage m_n111;
        public FairyGUI.GList m_n46;
        public FairyGUI.GGroup m_List;
        public FairyGUI.GImage m_n112;
        public FairyGUI.GList m_relation;
        public FairyGUI.GGroup m_Re;
        public FairyGUI.GImage m_n116;
        public FairyGUI.GImage m_n137;
        public FairyGUI.GImage m_n119;
        public FairyGUI.GList m_n133;
        public UI_ItemTextOnly_help m_n136;
        public FairyGUI.GImage m_n140;
        public FairyGUI.GTextField m_n141;
        public FairyGUI.GGroup m_jiegou;
        public FairyGUI.GGroup m_n109;
        public UI_Button_iconOnly m_n114;

        public const string URL = "ui://0xrxw6g7v4kf32";

        public static UI_WindowSchool CreateInstance()
        {
            // The cast works only when the WindowSchool item is mapped to this class; otherwise it
            // throws.
            return (UI_WindowSchool)FairyGUI.UIPackage.CreateObject("InGame", "WindowSchool");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // Must run before the lookups, since children and controllers exist only after the
            // base has processed the XML.
            base.ConstructFromXML(xml);

            // The controllers are taken in package order, m_Mode at 0 and m_Show at 1. Reordering
            // them in the layout would silently exchange what each field drives.
            m_Mode = GetControllerAt(0);
            m_Show = GetControllerAt(1);
            // Children run 0 to 40 in display order. The list at 0 draws beneath the frame at 1,
            // and the icon button at 40 draws above all others.
            m_Head = (FairyGUI.GList)GetChildAt(0);
            m_frame = (UI_WindowFrame)GetChildAt(1);
            m_create = (UI_WndBnt2)GetChildAt(2);
            m_createtip = (FairyGUI.GTextField)GetChildAt(3);
            m_CreateView = (FairyGUI.GGroup)GetChildAt(4);
            // Several children share a type: UI_GongNameLableBak appears at 5, 15, 18 and 19.
            // Swapping two of them in the layout would pass every cast while mixing up the fields.
            m_n104 = (UI_GongNameLableBak)GetChildAt(5);
            m_n103 = (UI_Button_iconOnly)GetChildAt(6);
            m_gongGroup = (FairyGUI.GGroup)GetChildAt(7);
            m_n34 = (FairyGUI.GImage)GetChildAt(8);
            // The two checkboxes at 9 and 24 likewise share a type, so only their position tells
            // them apart.
            m_n32 = (UI_Checkbox)GetChildAt(9);
            m_n31 = (FairyGUI.GList)GetChildAt(10);
            m_n35 = (FairyGUI.GGroup)GetChildAt(11);
            m_n105 = (FairyGUI.GImage)GetChildAt(12);
            m_n92 = (FairyGUI.GImage)GetChildAt(13);
            m_n87 = (UI_Com_Fengshui)GetChildAt(14);
            m_n94 = (UI_GongNameLableBak)GetChildAt(15);
            m_n107 = (FairyGUI.GImage)GetChildAt(16);
            m_n81 = (UI_SchoolBall)GetChildAt(17);
            m_n110 = (UI_GongNameLableBak)GetChildAt(18);
            m_n95 = (UI_GongNameLableBak)GetChildAt(19);
            m_n98 = (UI_ScoreBG)GetChildAt(20);
            m_n97 = (FairyGUI.GTextField)GetChildAt(21);
            m_FightPs = (FairyGUI.GList)GetChildAt(22);
            // Groups take slots of their own. The group at 23 follows the list at 22, and removing
            // it would move every later child down by one.
            m_Base = (FairyGUI.GGroup)GetChildAt(23);
            m_n115 = (UI_Checkbox)GetChildAt(24);
            m_n111 = (FairyGUI.GImage)GetChildAt(25);
            m_n46 = (FairyGUI.GList)GetChildAt(26);
            m_List = (FairyGUI.GGroup)GetChildAt(27);
            m_n112 = (FairyGUI.GImage)GetChildAt(28);
            m_relation = (FairyGUI.GList)GetChildAt(29);
            m_Re = (FairyGUI.GGroup)GetChildAt(30);
            m_n116 = (FairyGUI.GImage)GetChildAt(31);
            m_n137 = (FairyGUI.GImage)GetChildAt(32);
            m_n119 = (FairyGUI.GImage)GetChildAt(33);
            m_n133 = (FairyGUI.GList)GetChildAt(34);
            m_n136 = (UI_ItemTextOnly_help)GetChildAt(35);
            m_n140 = (FairyGUI.GImage)GetChildAt(36);
            m_n141 = (FairyGUI.GTextField)GetChildAt(37);
            // Two groups sit next to each other at 38 and 39. A group inserted between them would
            // push the button at 40 to 41 and break its cast.
            m_jiegou = (FairyGUI.GGroup)GetChildAt(38);
            m_n109 = (FairyGUI.GGroup)GetChildAt(39);
            m_n114 = (UI_Button_iconOnly)GetChildAt(40);
        }
    }
    #endregion
}
