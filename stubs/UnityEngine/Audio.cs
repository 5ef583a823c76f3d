// Stand-in for Unity's UnityEngine: audio (AudioClip, AudioSource, AudioListener); no sound is played, only state is kept.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		float held;      // the playback time at startFrame
		int startFrame;
		public AudioClip clip { get; set; }
		// Playback time: runs on with the frames (0.02 s each, whatever the time scale) while playing;
		// Play and Pause set it to where it is now, so Pause holds it and Play goes on from there.
		public float time
		{
			get => isPlaying ? held + (Time.frameCount - startFrame) * 0.02f : held;
			set { held = value; startFrame = Time.frameCount; }
		}
		public bool isPlaying { get; private set; }
		public void Play() { time = time; isPlaying = true; }
		public void Pause() { time = time; isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}
}
