/*
 * Draws three debug buttons with immediate-mode GUI, only when GameConfig.CHEAT_ENABLED is set:
 * one clears saved data, one adds 100 gems and one unlocks players.
 */
using UnityEngine;

public class Cheat : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI() {
        if (!GameConfig.CHEAT_ENABLED) return;

        if (GUI.Button(new Rect(10, 10, 150, 60), "CLEAR DATA")) {
            User.Instance.ClearData();
        }

        if (GUI.Button(new Rect(10, 110, 150, 60), "GEM + 100")) {
            User.Instance.AddGems(100);
        }

        if (GUI.Button(new Rect(10, 210, 150, 60), "Unlock Players")) {
            User.Instance.UnlockPlayers();
        }
    }
}
