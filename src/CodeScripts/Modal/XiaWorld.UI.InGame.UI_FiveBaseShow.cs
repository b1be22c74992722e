/*
 * Binds a component that holds an image, a graph and six UI_TxtFive children. After the base
 * constructor builds the tree, each field is read from a fixed child index.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_FiveBaseShow: FairyGUI.GComponent
	{
		public FairyGUI.GImage m_n89;
		public FairyGUI.GGraph m_FiveBase;
		public UI_TxtFive m_n91;
		public UI_TxtFive m_n92;
		public UI_TxtFive m_n93;
		public UI_TxtFive m_n94;
		public UI_TxtFive m_n95;
		public UI_TxtFive m_n96;
		public const string URL = "ui://0xrxw6g7qfkrgb";

		public static UI_FiveBaseShow CreateInstance()
		{
			return (UI_FiveBaseShow)FairyGUI.UIPackage.CreateObject("InGame", "FiveBaseShow");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n89 = (FairyGUI.GImage)this.GetChildAt(0);
			m_FiveBase = (FairyGUI.GGraph)this.GetChildAt(1);
			// The six UI_TxtFive fields fill indices 2 through 7 in order, so inserting a child
			// before them shifts every index.
			m_n91 = (UI_TxtFive)this.GetChildAt(2);
			m_n92 = (UI_TxtFive)this.GetChildAt(3);
			m_n93 = (UI_TxtFive)this.GetChildAt(4);
			m_n94 = (UI_TxtFive)this.GetChildAt(5);
			m_n95 = (UI_TxtFive)this.GetChildAt(6);
			m_n96 = (UI_TxtFive)this.GetChildAt(7);
		}
	}
}
