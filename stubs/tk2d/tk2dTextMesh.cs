// Stand-in for 2D Toolkit: text meshes (the screen shows the committed text, committed at the latest at the end of the frame; glyphs have a fixed size).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public const float GlyphWidth = 10f;
	public const float GlyphHeight = 16f;

	public string text = "";
	public string committedText = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public void Commit()
	{
		committedText = text;
	}

	// tk2d 2.x commits a changed text at the end of the frame by itself (Commit only makes it show at once).
	void LateUpdate()
	{
		Commit();
	}

	public Vector2 GetMeshDimensionsForString(string str)
	{
		int length = str == null ? 0 : str.Length;
		return new Vector2(length * GlyphWidth * scale.x, GlyphHeight * scale.y);
	}
}
