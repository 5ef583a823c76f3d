/*
 * Holds the game's sound effect clips as Inspector fields and exposes them through a static
 * Instance assigned in Awake, so the last awoken AudioManager is the one in use.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
    public AudioClip buttonClick;
    public AudioClip jump;
    public AudioClip die;
    public AudioClip shake;
    public AudioClip crash;
    public AudioClip select;
    public AudioClip get;
    public AudioClip skill;
    public AudioClip gift;
    public AudioClip hammer;
    public AudioClip missile;
    public AudioClip soccer;

    public static AudioManager Instance;

    void Awake() {
        Instance = this;
    }
}
