// Stand-in for UnityEngine.UI.Text: the text and its settings as state.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
		MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
}

namespace UnityEngine
{
	// The text as laid out: every character is visible (no device measures it).
	public sealed class TextGenerator
	{
		readonly string m_Text;

		public TextGenerator() : this("") { }
		internal TextGenerator(string text) { m_Text = text ?? ""; }

		public int characterCount { get { return m_Text.Length; } }
		public int characterCountVisible { get { return m_Text.Length; } }
		public int lineCount { get { return m_Text.Split('\n').Length; } }
	}
}

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public float lineSpacing { get; set; } = 1f;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		public TextGenerator cachedTextGenerator { get { return new TextGenerator(m_Text); } }
		public float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
		public float preferredHeight { get { return fontSize * 1.2f * (m_Text.Split('\n').Length); } }
	}
}
