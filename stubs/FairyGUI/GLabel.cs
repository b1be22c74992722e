// Stand-in for FairyGUI (a UI library no registry serves): GLabel, a component showing a title and an icon.
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	/// <summary>A label: title and icon go to its "title" and "icon" children.</summary>
	public class GLabel : GComponent
	{
		string _title = string.Empty;
		string _icon;
		GObject _titleObject;
		GObject _iconObject;

		public GLabel()
		{
		}

		public string title
		{
			get { return _titleObject != null ? _titleObject.text : _title; }
			set
			{
				_title = value;
				if (_titleObject != null)
					_titleObject.text = value;
			}
		}

		public override string text { get { return title; } set { title = value; } }

		public override string icon
		{
			get { return _icon; }
			set
			{
				_icon = value;
				if (_iconObject != null)
					_iconObject.icon = value;
			}
		}

		public Color titleColor
		{
			get { GTextField tf = _titleObject as GTextField; return tf != null ? tf.color : Color.black; }
			set { GTextField tf = _titleObject as GTextField; if (tf != null) tf.color = value; }
		}

		/// <summary>The input behind the title, when the title is one (the label then takes typed text).</summary>
		internal GTextInput titleInput { get { return _titleObject as GTextInput; } }

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			string s = xml.GetAttribute("title");
			if (s != null)
				title = s;
			s = xml.GetAttribute("icon");
			if (s != null)
				icon = s;
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			_titleObject = GetChild("title");
			_iconObject = GetChild("icon");
			if (_titleObject != null && _titleObject.text != null)
				_title = _titleObject.text;
			if (_iconObject != null)
				_icon = _iconObject.icon;
		}
	}
}
