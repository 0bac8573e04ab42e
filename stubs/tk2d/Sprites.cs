// Stand-in for 2D Toolkit: sprites (blank art: a sprite is a name and a size in units, anchored at its centre).
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName = "";
	public Vector2 size;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	private Mesh mesh;

	protected void Awake()
	{
		GetBounds();
	}

	// Also keeps the MeshFilter's mesh at these bounds.
	public Bounds GetBounds()
	{
		Bounds bounds = new Bounds(Vector3.zero, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0));
		UpdateMesh(bounds);
		return bounds;
	}

	private void UpdateMesh(Bounds bounds)
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if(mesh == null || filter.sharedMesh != mesh)
		{
			mesh = new Mesh();
			filter.sharedMesh = mesh;
		}
		mesh.bounds = bounds;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	public void SetSprite(string name)
	{
		spriteName = name;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions
	{
		get { return size; }
		set { size = value; GetBounds(); }
	}
}
