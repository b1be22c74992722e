// Stand-in for FairyGUI (a UI library no registry serves): GProgressBar, a value between min and max.
using FairyGUI.Utils;

namespace FairyGUI
{
	/// <summary>A progress bar: value within min..max; its "title" child shows the percentage.</summary>
	public class GProgressBar : GComponent
	{
		double _min;
		double _max = 100;
		double _value;
		GObject _titleObject;

		public GProgressBar()
		{
		}

		public double min { get { return _min; } set { _min = value; Update(); } }
		public double max { get { return _max; } set { _max = value; Update(); } }
		public double value { get { return _value; } set { _value = value; Update(); } }

		/// <summary>
		/// Only the title is set here; FairyGUI also resizes the bar child and honours titleType.
		/// </summary>
		void Update()
		{
			if (_titleObject != null)
			{
				double range = _max - _min;
				double percent = range != 0 ? (_value - _min) / range : 0;
				_titleObject.text = System.Math.Round(System.Math.Min(1, System.Math.Max(0, percent)) * 100) + "%";
			}
		}

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			_max = xml.GetAttributeFloat("max", (float)_max);
			_value = xml.GetAttributeFloat("value", (float)_value);
			Update();
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			_titleObject = GetChild("title");
			_min = xml.GetAttributeFloat("min", 0);
			_max = xml.GetAttributeFloat("max", 100);
			_value = xml.GetAttributeFloat("value", 0);
			Update();
		}
	}
}
