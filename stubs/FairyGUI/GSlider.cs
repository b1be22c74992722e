// Stand-in for FairyGUI (a UI library no registry serves): GSlider, a value the player drags between min and max.
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	/// <summary>A slider: value within min..max; a drag is kept inside MoveRange (when set) and rounded in IntMode; onChanged follows a drag.</summary>
	public class GSlider : GComponent
	{
		double _min;
		double _max = 100;
		double _value;
		/// <summary>The part of min..max the grip may be dragged in (x..y); zero width means the whole range.</summary>
		public Vector2 MoveRange;
		/// <summary>Whole numbers only.</summary>
		public bool IntMode;
		GObject _titleObject;

		public GSlider()
		{
		}

		public EventListener onChanged { get { return GetListener("onChanged"); } }

		public double min { get { return _min; } set { _min = value; Update(); } }
		public double max { get { return _max; } set { _max = value; Update(); } }
		public double value { get { return _value; } set { _value = value; Update(); } }

		/// <summary>Sets the value as a drag of the grip would: clamped to the range and MoveRange, rounded in IntMode, then onChanged.</summary>
		internal void DragTo(double v)
		{
			double lo = _min, hi = _max;
			if (MoveRange.y > MoveRange.x)
			{
				lo = System.Math.Max(lo, MoveRange.x);
				hi = System.Math.Min(hi, MoveRange.y);
			}
			v = System.Math.Max(lo, System.Math.Min(hi, v));
			if (IntMode)
				v = System.Math.Round(v);
			if (v == _value)
				return;
			_value = v;
			Update();
			onChanged.Call();
		}

		void Update()
		{
			if (_titleObject != null)
				_titleObject.text = IntMode ? ((long)System.Math.Round(_value)).ToString() : _value.ToString("0.##");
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
			IntMode = xml.GetAttributeBool("wholeNumbers", false);
			Update();
		}
	}
}
