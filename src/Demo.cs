/*
 * Turns a build into a time-limited demo. Start forces the test and debug flags on and analytics
 * off, then checks the clock against a fixed end time and, once past it, quits ten seconds later.
 * OnGUI labels the screen and, while the demo is unexpired, offers cheat buttons on the credit
 * screen.
 */
using UnityEngine;
using System;

public class Demo : MonoBehaviour {
    private bool expired;

	// Use this for initialization
	void Start () {
        GameConfig.TEMP_TEST = true;
        GameConfig.PRINT_DEBUG = true;
        GameConfig.USE_FLURRY = false;

        // Single-quoted parts are literal separators, so the end time string must use exactly the
        // same "##", space and "*" layout to parse.
        string format = @"yyyy'##'MM'##'dd' 'HH'*'mm'*'ss";
        String endDateTimeStr = "2015##01##25 00*00*00";
        DateTime endDateTime = DateTime.ParseExact(endDateTimeStr, format, null);
        Util.d(endDateTime.Ticks + " " + DateTime.Now.Ticks);
        // Ticks compare local time with the end time, which is parsed without any time zone.
        expired = DateTime.Now.Ticks > endDateTime.Ticks;
        if (expired) {
            Invoke("EXIT", 10);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI() {
        GUI.Label(new Rect(5, 5, 100, 20), "DEMO");
        if (expired) {
            if (GUI.Button(
                new Rect(100, 100, Screen.width - 200, Screen.height - 200),
                "DEMO EXPIRED: Quit....")) {
                
            }
        }
        // After expiry only the notice is drawn, so the cheat buttons stay hidden.
        if (expired) return;

        if (GameController.Instance.GetState() == GameController.STATE.ST_CREDIT) {
            if (GUI.Button(new Rect(10, 10, 150, 60), "CLEAR DATA")) {
                User.Instance.ClearData();
            }

            if (GUI.Button(new Rect(10, 110, 150, 60), "GEM + 100")) {
                User.Instance.AddGems(100);
            }

            if (GUI.Button(new Rect(10, 210, 150, 60), "Unlock Players")) {
                User.Instance.UnlockPlayers();
            }

            // The label shows the action a press will take, and the press then flips
            // GameConfig.SHOW_ADS.
            if (GUI.Button(new Rect(10, 320, 150, 60), GameConfig.SHOW_ADS ? "Ads off" : "Ads on")) {
                GameConfig.SHOW_ADS = !GameConfig.SHOW_ADS;
            }
        }
    }

    void EXIT() {
        Util.d("EXIT: expired");
        Application.Quit();
    }

}
