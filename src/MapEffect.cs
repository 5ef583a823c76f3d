/*
 * Scrolls this object opposite to the main camera's horizontal movement, applying each frame's
 * camera x change to xpos and adding 12.8 back whenever xpos drops below -12.8. InitPlay resets
 * the offset and reactivates the object.
 */
using UnityEngine;
public class MapEffect : MonoBehaviour {
	public GameObject[] objects;
	private float leftLimit;
	private float rightLimit;
	public float objectWidth;
	private float prevCameraX;
	private float xpos;
	void Start () {
		this.rightLimit = this.objectWidth;
	}
	public void InitPlay()
	{
		// prevCameraX starts at 2, so the first Update offsets by the camera's x minus 2. A camera
		// at x 2 gives no jump.
		this.prevCameraX = 2;
		this.xpos = 0;
		this.transform.position = new Vector3(0, this.transform.position.y, this.transform.position.z);
		this.gameObject.SetActive(true);
	}
	void Update () {
		this.xpos -= Camera.main.transform.position.x - this.prevCameraX;
		if(this.xpos < -12.8) {
			this.xpos += 12.8f;
		}
		this.transform.position = new Vector3(this.xpos, this.transform.position.y, this.transform.position.z);
		this.prevCameraX = Camera.main.transform.position.x;
	}
}
