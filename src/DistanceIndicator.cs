/*
 * Shows a distance number at a given world position: the text mesh is cached in Awake, and
 * SetPosition moves the object in x and y while keeping its z.
 */
using UnityEngine;

public class DistanceIndicator : MonoBehaviour {

    public GameObject textObject;

    public int type;

    private tk2dTextMesh distanceText;

    // Use this for initialization
	void Awake () {
        distanceText = textObject.GetComponent<tk2dTextMesh>();
    }

    public void Show(bool show) {
        this.gameObject.SetActive(show);

    }

    public void SetPosition(int value, float x, float y) {
        this.transform.position = new Vector3(x, y, this.transform.position.z);
        distanceText.text = string.Format("{0}", value);
    }
}
