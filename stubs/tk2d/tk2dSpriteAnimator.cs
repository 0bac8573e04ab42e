// Stand-in for 2D Toolkit: sprite animation (clips of blank art: a name, seconds a pass, looping or once, an event each pass or not).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name;
	public float seconds;
	public bool loop;
	public bool fireEvent;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	private tk2dSpriteAnimationClip current;
	private float clipTime;
	private bool playing;


	public tk2dSpriteAnimationClip AddClip(string name, float seconds, bool loop, bool fireEvent)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name, seconds = seconds, loop = loop, fireEvent = fireEvent };
		clips.Add(clip);
		return clip;
	}

	// Without a current clip, the first clip is the default one.
	public void Play()
	{
		tk2dSpriteAnimationClip clip = current != null ? current : (clips.Count > 0 ? clips[0] : null);
		if(clip == null)
		{
			Debug.Log("tk2dSpriteAnimator " + name + ": no clip to play");
			return;
		}
		Begin(clip);
	}

	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = clips.Find(c => c.name == name);
		if(clip == null)
		{
			Debug.Log("tk2dSpriteAnimator " + this.name + ": no clip named " + name);
			return;
		}
		Begin(clip);
	}

	public void StopAndResetFrame()
	{
		playing = false;
		clipTime = 0;
	}

	private void Begin(tk2dSpriteAnimationClip clip)
	{
		current = clip;
		clipTime = 0;
		playing = true;
	}

	// A pass ends when the clip's seconds have run; the event fires at the end of each pass, on the
	// clip's one frame of blank art (frame 0).
	void Update()
	{
		if(!playing) return;
		tk2dSpriteAnimationClip clip = current;
		clipTime += Time.deltaTime;
		while(playing && current == clip && clipTime >= clip.seconds)
		{
			clipTime = clip.seconds > 0 ? clipTime - clip.seconds : 0;
			if(!clip.loop) playing = false;
			if(clip.fireEvent && AnimationEventTriggered != null) AnimationEventTriggered(this, clip, 0);
			if(!clip.loop)
			{
				if(AnimationCompleted != null) AnimationCompleted(this, clip);
				break;
			}
			if(clip.seconds <= 0) break;
		}
	}
}
