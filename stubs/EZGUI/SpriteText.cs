// Stand-in for the EZ GUI sprite and GUI kit: SpriteText, a text label whose size follows its text (fixed advance per character, words wrapped at maxWidth).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type { Left, Center, Right }

	/// <summary>Width of a character as a share of the character size.</summary>
	const float CharacterAdvance = 0.5f;
	const float lineSpacing = 1.1f;

	public string text = string.Empty;
	public float characterSize = 1f;
	public float maxWidth;
	public Alignment_Type alignment = Alignment_Type.Left;
	public Color color = Color.white;

	static readonly Regex colorTag = new Regex(@"\[#[0-9A-Fa-f]{6}([0-9A-Fa-f]{2})?\]");

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; UpdateBounds(); }
	}

	/// <summary>The text without its colour tags ([#RRGGBB] or [#RRGGBBAA]).</summary>
	public string PlainText { get { return colorTag.Replace(text ?? string.Empty, string.Empty); } }

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c) { color = c; }

	public void SetCharacterSize(float size) { characterSize = size; UpdateBounds(); }

	public void SetAlignment(Alignment_Type a) { alignment = a; }

	/// <summary>Width of the widest line once wrapped at maxWidth.</summary>
	public float TotalWidth
	{
		get
		{
			float w = 0;
			foreach (string line in Lines())
				w = Mathf.Max(w, lineWidth(line));
			return w;
		}
	}

	float lineWidth(string line) { return line.Length * characterSize * CharacterAdvance; }

	/// <summary>The plain text split at line breaks and wrapped between words at maxWidth.</summary>
	List<string> Lines()
	{
		List<string> lines = new List<string>();
		foreach (string para in PlainText.Split('\n'))
		{
			string line = null;
			foreach (string word in para.Split(' '))
			{
				string longer = line == null ? word : line + " " + word;
				if (maxWidth > 0 && !string.IsNullOrEmpty(line) && lineWidth(longer) > maxWidth)
				{
					lines.Add(line);
					line = word;
				}
				else
					line = longer;
			}
			lines.Add(line);
		}
		return lines;
	}

	void Awake() { UpdateBounds(); }

	/// <summary>The text's mesh spans its lines, from its upper left corner (the object's origin).</summary>
	void UpdateBounds()
	{
		float h = characterSize + (Lines().Count - 1) * characterSize * lineSpacing, w = TotalWidth;
		GetComponent<MeshFilter>().mesh.vertices = new[] { Vector3.zero, new Vector3(w, 0, 0), new Vector3(w, -h, 0), new Vector3(0, -h, 0) };
	}
}
