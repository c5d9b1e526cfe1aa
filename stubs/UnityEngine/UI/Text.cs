// Stand-in for Unity UI's Text (written fresh from Unity's documented behaviour): the string and
// its font settings are kept; preferredWidth/preferredHeight are a plain estimate from the
// characters and the font size (a full-width character is fontSize wide, others half of it;
// lines wrap at the rect's width, one line is fontSize * lineSpacing high).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		static readonly Regex s_RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] bool m_RichText = true;
		[SerializeField] bool m_BestFit;
		[SerializeField] int m_MaxSize = 40;
		[SerializeField] int m_MinSize = 10;

		// null is kept as "".
		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (value == null) value = "";
				if (m_Text == value) return;
				m_Text = value;
				SetVerticesDirty();
			}
		}
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
		public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
		public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
		public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }

		// The width of the longest line, without wrapping.
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (string line in Lines()) widest = Mathf.Max(widest, Measure(line));
				return widest;
			}
		}

		// The height of the text wrapped at the rect's width.
		public virtual float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(m_Text)) return 0f;
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				int lines = 0;
				foreach (string line in Lines())
				{
					int count = 1;
					float x = 0f;
					foreach (char c in line)
					{
						float w = CharWidth(c);
						if (width > 0f && x > 0f && x + w > width) { count++; x = 0f; }
						x += w;
					}
					lines += count;
				}
				return lines * m_FontSize * m_LineSpacing;
			}
		}

		string[] Lines()
		{
			string s = m_RichText ? s_RichTag.Replace(m_Text, "") : m_Text;
			return s.Replace("\r\n", "\n").Split('\n');
		}
		float Measure(string line) { float w = 0f; foreach (char c in line) w += CharWidth(c); return w; }
		// Full-width characters (CJK, kana, full-width forms) take the font size; others half of it.
		float CharWidth(char c)
		{
			bool half = c < 0x1100 || (c >= 0xFF61 && c <= 0xFFDC) || (c >= 0xFFE8 && c <= 0xFFEE);
			return half ? m_FontSize * 0.5f : m_FontSize;
		}
	}
}
