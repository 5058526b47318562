// Stand-in for UnityEngine.UI.InputField: the text and its events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";

		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[Obsolete] public OnChangeEvent onValueChange { get { return onValueChanged; } }

		public Text textComponent { get; set; }
		public Graphic placeholder { get; set; }
		public int characterLimit { get; set; }
		public ContentType contentType { get; set; }
		public LineType lineType { get; set; }
		public bool isFocused { get; internal set; }
		public bool readOnly { get; set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}

		// The character as the field's content type lets it be typed after text, or '\0' when refused.
		internal char Validate(string text, char ch)
		{
			if (ch == '\n' || ch == '\r') return lineType == LineType.MultiLineNewline ? ch : '\0';
			switch (contentType)
			{
				case ContentType.IntegerNumber:
				case ContentType.Pin:
					if (char.IsDigit(ch)) return ch;
					return ch == '-' && text.Length == 0 ? ch : '\0';
				case ContentType.DecimalNumber:
					if (char.IsDigit(ch)) return ch;
					if (ch == '-' && text.Length == 0) return ch;
					return ch == '.' && !text.Contains(".") ? ch : '\0';
				case ContentType.Alphanumeric:
					return char.IsLetterOrDigit(ch) ? ch : '\0';
				case ContentType.Name:
					if (char.IsLetter(ch)) return text.Length == 0 || text[text.Length - 1] == ' ' ? char.ToUpperInvariant(ch) : ch;
					return (ch == ' ' || ch == '\'') && text.Length > 0 && text[text.Length - 1] != ch ? ch : '\0';
				case ContentType.EmailAddress:
					if (char.IsLetterOrDigit(ch) || "!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0) return ch;
					if (ch == '@') return text.Contains("@") ? '\0' : ch;
					return ch == '.' && text.Length > 0 && text[text.Length - 1] != '.' ? ch : '\0';
				default:
					return ch;
			}
		}

		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}
}
