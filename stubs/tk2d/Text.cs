// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh, tk2dFontData.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	// Estimated glyph size in tk2d units (pixels with the tk2dCamera); there is no font.
	const float GlyphWidth = 20f, LineHeight = 40f;

	public event Action OnTextChange;
	public event Action OnColorChange;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor;
	public bool formatting;
	public int maxChars;
	public int wordWrapWidth;
	string _text = "";
	Color _color = Color.white;

	public string text
	{
		get { return _text; }
		set
		{
			if (_text == value)
				return;
			_text = value;
			if (OnTextChange != null)
				OnTextChange();
		}
	}

	public Color color
	{
		get { return _color; }
		set
		{
			if (_color == value)
				return;
			_color = value;
			if (OnColorChange != null)
				OnColorChange();
		}
	}

	public void Commit()
	{
	}

	// Longest line × glyph width by line count × line height, times scale.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int w = 0;
		foreach (string l in lines)
			w = Math.Max(w, l.Length);
		return new Bounds(Vector3.zero, new Vector3(w * GlyphWidth * scale.x, lines.Length * LineHeight * scale.y, 0f));
	}
}

public class tk2dFontData : MonoBehaviour
{
}
