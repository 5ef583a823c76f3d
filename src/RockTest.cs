/*
 * Builds a quad of the inspector-given width and height on Start and maps its texture from world
 * position and size, as Rock.InitWith does, but with a fixed scale of 100 and fixed divisors 1280
 * and 800.
 */
using UnityEngine;

public class RockTest : MonoBehaviour {
	
	public		float	width;
	public		float	height;

	// Use this for initialization
	void Start () {
		
		Mesh	mesh = gameObject.transform.GetComponent<MeshFilter>().mesh;
		
		Vector3[]	vertices = new Vector3[4];
		vertices[0] = new Vector3(-width / 2f, -height / 2f, 0f);
		vertices[1] = new Vector3(width / 2f, height / 2f, 0f);
		vertices[2] = new Vector3(width / 2f, -height / 2f, 0f);
		vertices[3] = new Vector3(-width / 2f, height / 2f, 0f);
		
		mesh.vertices = vertices;
		
		float	CAMERA_SCALE = 100f;
		
		float	scaleX = CAMERA_SCALE * width / 1280;
		float	scaleY = CAMERA_SCALE * height / 800;
		
		float	texX = CAMERA_SCALE * transform.position.x / 1280;
		float	texY = CAMERA_SCALE * transform.position.y / 800;
		
		renderer.material.mainTextureOffset = new Vector2(texX, texY);
		renderer.material.mainTextureScale = new Vector2(scaleX, scaleY);
		renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
		
		mesh.RecalculateBounds();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
