// Stand-in for TextMesh Pro (TMPro): the text components and the font asset type. Headless: text is kept,
// not drawn. Both text classes are Graphics, as in TextMesh Pro, so they carry a colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		public virtual string text { get; set; } = string.Empty;
		public float fontSize { get; set; } = 36f;

		// Headless there are no glyphs: every character is taken as half an em wide and a line as one em
		// high, in the component's units (a 3D TextMeshPro draws a point at a tenth of a world unit).
		public Vector2 GetPreferredValues(string text)
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) if (line.Length > longest) longest = line.Length;
			float em = fontSize * UnitsPerPoint;
			return new Vector2(longest * em * 0.5f, lines.Length * em);
		}

		internal virtual float UnitsPerPoint { get { return 1f; } }
	}

	public class TextMeshPro : TMP_Text
	{
		internal override float UnitsPerPoint { get { return 0.1f; } }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_FontAsset : ScriptableObject { }
}
