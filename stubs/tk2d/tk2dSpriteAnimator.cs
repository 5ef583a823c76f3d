// Stand-in for 2D Toolkit (tk2d): the sprite animator. Frames are blank; a clip advances on game
// time in Update, loops or stops on its last frame (then AnimationCompleted), and raises
// AnimationEventTriggered when it reaches one of its event frames.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int defaultClipId;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip currentClip;
	bool playing;
	bool finished;   // a once clip that reached its end
	float clipTime;  // seconds since frame 0
	int step;        // frames passed since frame 0, counting on through loops
	int version;     // changes on every play and stop, so a handler's change ends the current step

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public bool Playing { get { return playing; } }
	public int CurrentFrame { get { return currentClip == null || currentClip.frameCount == 0 ? 0 : step % currentClip.frameCount; } }

	public bool IsPlaying(string name) { return playing && currentClip != null && currentClip.name == name; }
	public bool IsPlaying(tk2dSpriteAnimationClip clip) { return playing && currentClip == clip; }

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return Library != null ? Library.GetClipByName(name) : null;
	}

	// Resumes the current clip (from the start once it has ended), else plays the default clip.
	public void Play()
	{
		if (playing)
			return;
		if (currentClip == null)
		{
			if (Library != null && defaultClipId >= 0 && defaultClipId < Library.clips.Length)
				Play(Library.clips[defaultClipId]);
		}
		else if (finished)
			Play(currentClip);
		else
		{
			playing = true;
			version++;
		}
	}

	public void Play(string name)
	{
		Play(GetClipByName(name));
	}

	// Always starts the clip over from its first frame.
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip != null)
			StartAt(clip, 0);
	}

	public void PlayFromFrame(string name, int frame)
	{
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip != null)
			StartAt(clip, frame);
	}

	public void Stop()
	{
		playing = false;
		version++;
	}

	public void StopAndResetFrame()
	{
		Stop();
		step = 0;
		clipTime = 0;
		finished = false;
	}

	void StartAt(tk2dSpriteAnimationClip clip, int frame)
	{
		currentClip = clip;
		step = Mathf.Clamp(frame, 0, Mathf.Max(0, clip.frameCount - 1));
		clipTime = clip.fps > 0 ? step / clip.fps : 0;
		playing = true;
		finished = false;
		version++;
	}

	private void Update()
	{
		tk2dSpriteAnimationClip clip = currentClip;
		if (!playing || clip == null || clip.frameCount <= 0 || clip.fps <= 0)
			return;
		int v = version;
		clipTime += Time.deltaTime;
		int target = (int)(clipTime * clip.fps + 0.0001f);
		while (step < target)
		{
			if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && step + 1 >= clip.frameCount)
			{
				playing = false;
				finished = true;
				if (AnimationCompleted != null)
					AnimationCompleted(this, clip);
				return;
			}
			step++;
			int frame = step % clip.frameCount;
			if (clip.IsEventFrame(frame) && AnimationEventTriggered != null)
			{
				AnimationEventTriggered(this, clip, frame);
				if (v != version)
					return;
			}
		}
	}
}
