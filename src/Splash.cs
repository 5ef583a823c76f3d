using UnityEngine;

public class Splash : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Load Scene

        LoadScene();
	}

    void LoadScene()
    {
        // Loads by name, so PlayScene must be in the build's scene list.
        Application.LoadLevel("PlayScene");
    }

	// Update is called once per frame
	void Update () {
	
	}
}
