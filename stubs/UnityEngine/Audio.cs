// Stand-in for Unity's UnityEngine: audio (AudioClip, AudioSource, AudioListener); no sound is played, only state is kept.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}
}
