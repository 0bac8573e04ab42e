/*
 * Plays music tracks and sound effects on generated AudioSource objects and controls their volume.
 * Effects go through PlayEffect, which counts live sources and refuses ordinary sounds once the
 * count reaches the cap. Music tracks are effects that loop forever and are kept per track number;
 * they ignore the listener volume and get their volume every frame from VolumeControl, which
 * combines a tweened per-track value with the master and music settings. Sound mute and volume
 * work through AudioListener.volume, while music mute works on the track sources themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using Galrovio;

namespace Galrovio
{
	public class SoundSystem : MonoBehaviour 
	{
		/// <summary>
		/// Limit on counted live sources; sources flagged as important may still go past it.
		/// </summary>
		private const int maxSimultaneousEffects = 28;
		private static GameObject audioMap;

		private static SoundSystem _sharedInstance;
		public static bool musicMuted { get; private set; }
		public static bool soundMuted { get; private set; }
		public static float masterVolume { get; private set; }
		public static float musicVolume { get; private set; }
		public static float soundVolume { get; private set; }
		/// <summary>
		/// Count of live sources; it goes up in PlayEffect and down when such a source is
		/// destroyed.
		/// </summary>
		private static int effectsPlayingNum = 0;

		private static Dictionary<int, AudioSource> soundTrackDict = new Dictionary<int, AudioSource>();
		/// <summary>
		/// Holds the tweenable volume for each music source; only sources in this dictionary are
		/// changed by VolumeControl and by music mute.
		/// </summary>
		private static Dictionary<AudioSource, VolumeStruct> volumeDict = new Dictionary<AudioSource, VolumeStruct>();

		void Awake()
		{
			musicMuted = false;
			soundMuted = false;
			masterVolume = 1f;
			musicVolume = 1f;
			soundVolume = 1f;
		}

		void Update()
		{
			VolumeControl(Time.deltaTime);
			// The object name shows the live effect count for inspection.
			_sharedInstance.gameObject.name = "_Sound System: " + effectsPlayingNum.ToString();
		}

		static void Init()
		{
			if(_sharedInstance == null)
			{
				GameObject go = new GameObject("_Sound System");
				_sharedInstance = go.AddComponent<SoundSystem>();
				go.AddComponent<DontDestroyOnLoad>();
			}
		}







		/// <summary>
		/// A class rather than a struct, so HOTween can change the stored volume in place through
		/// the dictionary reference.
		/// </summary>
		class VolumeStruct
		{
			public float volume;

			public VolumeStruct(float startVolume)
			{
				volume = startVolume;
			}
		}

		public static void SetMusicMuted(bool isMuted)
		{
			Init();
			musicMuted = isMuted;

			// Only the music sources are muted here; effects are unaffected.
			if(isMuted)
			{
				foreach(AudioSource source in volumeDict.Keys)
				{
					source.mute = true;
				}
			}
			else
			{
				foreach(AudioSource source in volumeDict.Keys)
				{
					source.mute = false;
				}
			}
		}

		public static void SetSoundMuted(bool isMuted)
		{
			Init();
			if(isMuted)
			{
				// Music sources ignore the listener volume, so they keep playing when sound is
				// muted.
				AudioListener.volume = 0f;
			}
			else
			{
				AudioListener.volume = masterVolume * soundVolume;
			}
			soundMuted = isMuted;
		}

		public static void SetMasterVolume(float volume)
		{
			Init();
			masterVolume = volume;
			if(!soundMuted) AudioListener.volume = masterVolume * soundVolume;
		}
		
		public static void SetMusicVolume(float volume)
		{
			Init();
			// No source is touched here; VolumeControl applies the new value on the next frame.
			musicVolume = volume;
		}

		public static void SetSoundVolume(float volume)
		{
			Init();
			soundVolume = volume;
			if(!soundMuted) AudioListener.volume = masterVolume * soundVolume;
		}

		public static AudioSource PlaySoundTrack(AudioClip clip, int trackNum = 1, float startVolume = 1, float endVolume = 1, float fadeTimeSec = 0.3f, float offsetSec = 0, float crossfadeTimeSec = 0) 
		{
			Init();

			// If the track number is already in use, the old source is dropped at once, or faded
			// out and then dropped after crossfadeTimeSec.
			if(soundTrackDict.ContainsKey(trackNum)) 
			{
				AudioSource theSoundTrack = soundTrackDict[trackNum];

				if(crossfadeTimeSec == 0)
				{
					volumeDict.Remove(theSoundTrack);
					Destroy(theSoundTrack.gameObject);
					effectsPlayingNum--;
				}
				else
				{
					FadeSoundTrack(trackNum, 0, crossfadeTimeSec);

					Util2.ScheduleOnce(() => {
						volumeDict.Remove(theSoundTrack);
						Destroy(theSoundTrack.gameObject);
						effectsPlayingNum--;
					}, crossfadeTimeSec, true, false);
				}
			}

			// The "endless" loop count keeps PlayEffect from scheduling its own destroy; the track
			// lives until replaced. Music is important, so the effect cap never silences it.
			soundTrackDict[trackNum] = PlayEffect(clip, startVolume, GalrovioConstants.kRepeatForever, offsetSec, 1, 0, true);
			// Music volume is then driven only by volumeDict, not by the listener volume.
			soundTrackDict[trackNum].ignoreListenerVolume = true;
			volumeDict[soundTrackDict[trackNum]] = new VolumeStruct(startVolume);

			// A new track follows the current music mute state.
			if(musicMuted)
				soundTrackDict[trackNum].mute = true;

			// The track starts at startVolume and tweens to endVolume, so the defaults give a
			// short fade.
			FadeSoundTrack(trackNum, endVolume, fadeTimeSec);

			return soundTrackDict[trackNum];
		}

		public static void FadeSoundTrack(int trackNum = 1, float toVolume = 1, float fadeTimeSec = 0.3f) 
		{
			Init();

			if(soundTrackDict.ContainsKey(trackNum) == false) 
			{
				Debug.Log("Sound System - No Sound Track Found!");
				return;
			}

			AudioSource theSoundTrack = soundTrackDict[trackNum];

			VolumeStruct vs = volumeDict[theSoundTrack];
			// Killing the tweens on this holder stops an earlier fade from competing with the new
			// one.
			Holoville.HOTween.HOTween.Kill(vs);
			
			var parms = new Holoville.HOTween.TweenParms();
			parms.Prop("volume", toVolume);
			parms.Ease(Holoville.HOTween.EaseType.Linear);
			// The fade is independent of time scale, so it still runs when the game is paused by a
			// zero time scale.
			parms.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
			Holoville.HOTween.HOTween.To(vs, fadeTimeSec, parms);
		}

		public static AudioSource PlayEffect(AudioClip clip, float volume = 1.0f, uint loopNum = 1, float offsetSec = 0, float pitch = 1.0f, float pan = 0.0f, bool importantSound = false)
		{
			Init();

			// The map object groups effect sources and survives scene loads, so those sources are
			// kept across loads as well.
			if(audioMap == null)
			{
				audioMap = new GameObject("Audio Map");
				audioMap.AddComponent<DontDestroyOnLoad>();
			}

			if(effectsPlayingNum >= maxSimultaneousEffects)
			{
				if(importantSound == false)
				{
					// Over the cap, a stopped throwaway source is returned so callers always get a
					// non-null AudioSource; its object is removed at the end of the frame.
					GameObject tempGo = new GameObject();
					AudioSource tempAudio = tempGo.AddComponent<AudioSource>();
					tempAudio.Stop();
					Destroy(tempGo);
					return tempAudio;
				}
			}

			effectsPlayingNum++;
			GameObject go = new GameObject("Audio: " + clip.name);
			go.transform.parent = audioMap.transform;
			AudioSource audio = go.AddComponent<AudioSource>();

			audio.clip = clip;
			audio.volume = volume;
			audio.pitch = pitch;
			audio.pan = pan;
			
			// Any loop count above one, including the endless count, makes the clip loop; it stops
			// when its object is destroyed.
			if(loopNum > 1) audio.loop = true;
			else audio.loop = false;
			audio.Play();
			
			// The seek happens after Play starts the clip at its beginning.
			audio.time = offsetSec;
			
			// Example: a 2-second clip, loopNum 3, pitch 2 and offset 0.5 is destroyed after 2 * 3
			// / 2 - 0.5 = 2.5 seconds.
			if(loopNum != GalrovioConstants.kRepeatForever)
			{
				Util2.ScheduleOnce(() => {
					Destroy(go);
					effectsPlayingNum--;
				}, (clip.length * loopNum / pitch - offsetSec), true, false);
			}
			
			return audio;
		}

		/// <summary>
		/// Places the source on the target and parents it there, so the sound follows the target;
		/// this path does not change the effect count.
		/// </summary>
		public static AudioSource Play3dEffect(AudioClip clip, GameObject target, float offsetSec = 0, uint loopNum = 1, float volume = 1, float pitch = 1)
		{
			Init();

            GameObject go = new GameObject("Audio: " + clip.name);
            go.transform.position = target.transform.position;
            go.transform.parent = target.transform;
            AudioSource audio = go.AddComponent<AudioSource>();
            audio.clip = clip;
            audio.volume = volume;
            audio.pitch = pitch;

            if (loopNum > 1) audio.loop = true;
            else audio.loop = false;
            audio.Play();
			
			audio.time = offsetSec;
			
            Util2.ScheduleOnce(() => { Destroy(go); }, (clip.length * loopNum / pitch - offsetSec), true, false);
            return audio;
        }

		/// <summary>
		/// Builds a holder at a fixed point under the audio map and plays through the GameObject
		/// overload on it.
		/// </summary>
		public static AudioSource Play3dEffect(AudioClip clip, Vector3 target, float offsetSec = 0, uint loopNum = 1, float volume = 1, float pitch = 1)
    	{
			Init();

			if(audioMap == null)
			{
				audioMap = new GameObject("Audio Map");
				audioMap.AddComponent<DontDestroyOnLoad>();
			}

			GameObject go = new GameObject("Audio: " + clip.name);
            go.transform.position = target;
            go.transform.parent = audioMap.transform;

            // The holder object is destroyed when its child source ends.
            Destroy(go, clip.length * loopNum / pitch - offsetSec);
            return Play3dEffect(clip, go, offsetSec, loopNum, volume, pitch);
        }

		#region Volume Control - DO NOT SET audio.volume = ###;

		/// <summary>
		/// Example: a tweened 0.5 with master 0.8 and music 1 gives a source volume of 0.4.
		/// </summary>
		private static void VolumeControl(float dt)
		{
			foreach(AudioSource audioSource in volumeDict.Keys)
			{
				audioSource.volume = volumeDict[audioSource].volume * masterVolume * musicVolume;
			}
		}

		#endregion
	}
}
