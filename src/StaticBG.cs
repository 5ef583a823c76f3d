using UnityEngine;

public class StaticBG : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
    }

	// Update is called once per frame
	void Update () {

        // Only x follows the main camera, while y and z stay as placed. A camera tagged MainCamera
        // must exist.
        transform.position = new Vector3(Camera.main.transform.position.x, transform.position.y,transform.position.z);
    }
}
