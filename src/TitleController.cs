using UnityEngine;

public class TitleController : MonoBehaviour {

    void Awake()
    {
        // Takes the first object tagged BG. This throws if none is present.
        GameController.bgPanel = GameObject.FindGameObjectsWithTag("BG")[0];
        // Keeps the background alive when PlayScene replaces this scene.
        DontDestroyOnLoad(GameController.bgPanel);
    }

    // Use this for initialization
    void Start () {
	}

    // Update is called once per frame
    void Update()
    {
        // Any tap or left click on the title leaves for PlayScene.
        if (Input.GetMouseButtonDown(0))
        {
            Application.LoadLevel("PlayScene");
        }
    }
}
