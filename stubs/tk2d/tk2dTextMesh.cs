// Stand-in for tk2d's tk2dTextMesh: a text with its font, layout settings and measured size; it draws nothing.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public tk2dFontData font;
	public Vector3 scale = Vector3.one;
	public Color color = Color.white;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public Vector3 AnchorOffset;
	public Vector2 TextArea;
	public bool StrictLineBreak;
	/// <summary>
	/// Most characters shown; -1 for no limit.
	/// </summary>
	public int maxChars = -1;

	public bool charsLimited
	{
		get { return maxChars >= 0 && text != null && text.Length > maxChars; }
	}

	public void Init(bool _bForce)
	{
		Commit();
	}

	public void SetDisplayAnchor(TextAnchor _Anchor)
	{
		anchor = _Anchor;
	}

	/// <summary>
	/// Builds the text's mesh; with no renderer there is nothing to build.
	/// </summary>
	public void Commit()
	{
	}

	/// <summary>
	/// Size of the text in glyph units (each glyph one unit square) times the scale: the longest
	/// line's length by the number of lines.
	/// </summary>
	public Vector2 GetMeshDimensionsForString(string _Text, bool _bIncludeScale)
	{
		string[] lines = (_Text ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		Vector2 size = new Vector2(longest, lines.Length);
		return _bIncludeScale ? new Vector2(size.x * scale.x, size.y * scale.y) : size;
	}
}
