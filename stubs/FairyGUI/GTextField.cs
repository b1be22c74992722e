// Stand-in for FairyGUI (a UI library no registry serves): GTextField, GRichTextField and GTextInput (text is kept, not drawn).
using System.Text.RegularExpressions;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	/// <summary>A text: keeps its string and colour.</summary>
	public class GTextField : GObject
	{
		protected string _text = string.Empty;
		public Color color = Color.black;

		public GTextField()
		{
		}

		public override string text { get { return _text; } set { _text = value ?? string.Empty; } }

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			string s = xml.GetAttribute("text");
			if (s != null)
				_text = s;
		}
	}

	/// <summary>A text with markup ([color], [url], ...), kept as written.</summary>
	public class GRichTextField : GTextField
	{
	}

	/// <summary>A text the player types into: restrict (allowed characters, a regular expression) and maxLength filter what is typed;
	/// typing calls onChanged, Enter calls onSubmit.</summary>
	public class GTextInput : GTextField
	{
		public string promptText;
		public string restrict;
		public int maxLength;
		public bool editable = true;
		readonly InputTextField _inputTextField;

		public GTextInput()
		{
			_inputTextField = new InputTextField(this);
		}

		public EventListener onChanged { get { return GetListener("onChanged"); } }
		public EventListener onSubmit { get { return GetListener("onSubmit"); } }

		public InputTextField inputTextField { get { return _inputTextField; } }

		/// <summary>Gives this input the keyboard focus.</summary>
		public void RequestFocus()
		{
			Stage.inst.SetFocus(_inputTextField);
		}

		/// <summary>What typing text into the input leaves in it: characters restrict does not allow are dropped, then cut to maxLength.</summary>
		internal string Filter(string input)
		{
			if (!string.IsNullOrEmpty(restrict))
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (char c in input)
					if (Regex.IsMatch(c.ToString(), restrict))
						sb.Append(c);
				input = sb.ToString();
			}
			if (maxLength > 0 && input.Length > maxLength)
				input = input.Substring(0, maxLength);
			return input;
		}

		internal override void Setup(XML xml)
		{
			base.Setup(xml);
			promptText = xml.GetAttribute("prompt") ?? promptText;
			restrict = xml.GetAttribute("restrict") ?? restrict;
			maxLength = xml.GetAttributeInt("maxLength", maxLength);
		}
	}

	/// <summary>What the stage holds the focus of (an input's editor).</summary>
	public class DisplayObject
	{
		public GObject gOwner { get; internal set; }
	}

	/// <summary>The editor behind a GTextInput; the stage's focus while the player types.</summary>
	public class InputTextField : DisplayObject
	{
		/// <summary>Whether Tab leaves the field (kept; there is no keyboard navigation here).</summary>
		public bool ValidateJumpTab = true;

		public InputTextField(GTextInput owner)
		{
			gOwner = owner;
		}
	}
}
