// Stand-in for 2D Toolkit (tk2d): sprites and text meshes. There is no renderer, so a sprite keeps
// only the state the game sets and reads (its sprite name, colour, scale, sorting order).
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;

	// Every placeholder sprite is one unit square.
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(1, 1, 0));
	}
}

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int SortingOrder;
	public tk2dSpriteDefinition CurrentSprite = new tk2dSpriteDefinition { name = "" };

	public void SetSprite(string name)
	{
		CurrentSprite = new tk2dSpriteDefinition { name = name };
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}
