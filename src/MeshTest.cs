using UnityEngine;
public class MeshTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Reading mesh gives this object its own mesh copy and leaves the shared mesh untouched.
		Mesh m = this.gameObject.transform.GetComponent<MeshFilter>().mesh;
		Vector2[] uv = m.uv;
		uv[0].x = 0.5f;
		uv[0].y = 0.5f;
		uv[1].x = 0.7f;
		uv[1].y = 0.7f;
		m.uv = uv;
	}
	// Update is called once per frame
	void Update () {
	}
}
