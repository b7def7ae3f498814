// Stands in for 2D Toolkit's text mesh and fonts: the text mesh keeps its text, colour, scale, anchor and settings; nothing is drawn.
using UnityEngine;

public class tk2dFontData : MonoBehaviour { }

public class tk2dFont : MonoBehaviour
{
	public tk2dFontData data;
}

public class tk2dTextMesh : MonoBehaviour
{
	string _text = "";
	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get; set; } = new Color(1, 1, 1, 1);
	public Vector3 scale { get; set; } = new Vector3(1, 1, 1);
	public int maxChars { get; set; } = 16;
	public TextAnchor anchor { get; set; } = TextAnchor.LowerLeft;
	public bool formatting { get; set; }
	public int SortingOrder { get; set; }
	public tk2dFontData font { get; set; }

	public void Commit() { }

	// With no font here: a glyph is 0.3 x 0.4 units before the scale, placed by the anchor.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = System.Math.Max(longest, l.Length);
		float w = longest * 0.3f * System.Math.Abs(scale.x), h = lines.Length * 0.4f * System.Math.Abs(scale.y);
		int a = (int)anchor, col = a % 3, row = a / 3;
		return new Bounds(new Vector3(w * (0.5f - col * 0.5f), h * (row * 0.5f - 0.5f), 0), new Vector3(w, h, 0));
	}
}
