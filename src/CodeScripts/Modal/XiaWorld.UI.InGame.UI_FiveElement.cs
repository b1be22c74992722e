/*
 * Binds an image and five UI_FiveForceFlag children of a component, each read by position after
 * the base class has built the children from XML.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_FiveElement: FairyGUI.GComponent
	{
		public FairyGUI.GImage m_n62;
		public UI_FiveForceFlag m_n64;
		public UI_FiveForceFlag m_n65;
		public UI_FiveForceFlag m_n66;
		public UI_FiveForceFlag m_n67;
		public UI_FiveForceFlag m_n68;
		public const string URL = "ui://0xrxw6g7fevgb8";

		public static UI_FiveElement CreateInstance()
		{
			return (UI_FiveElement)FairyGUI.UIPackage.CreateObject("InGame", "FiveElement");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n62 = (FairyGUI.GImage)this.GetChildAt(0);
			// The number suffixes in the field names do not track positions. The five flags are
			// simply children 1 to 5 in layout order.
			m_n64 = (UI_FiveForceFlag)this.GetChildAt(1);
			m_n65 = (UI_FiveForceFlag)this.GetChildAt(2);
			m_n66 = (UI_FiveForceFlag)this.GetChildAt(3);
			m_n67 = (UI_FiveForceFlag)this.GetChildAt(4);
			m_n68 = (UI_FiveForceFlag)this.GetChildAt(5);
		}
	}
}
