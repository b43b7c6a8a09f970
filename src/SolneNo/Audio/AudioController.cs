/*
 * Wraps one AudioSource as a playable sound with volume, pause, fades and optional
 * self-destruction. On Awake each instance applies AudioManager's default 3D distance settings and
 * registers with AudioManager, which then follows onSetAudioClip and onControllerDestroy to keep
 * its clip index current. SetAudioClip must come before Play or a fade, since those return early
 * without a clip. The source volume is always _basicVolume times _volumeScale: callers set the
 * base, while Play and the fade coroutine set the scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.Audio
{
	[RequireComponent(typeof(AudioSource))]
	public class AudioController : MonoBehaviour
	{
		AudioType _audioType;
		AudioSource _audioSource;
		/// <summary>
		/// Set by Play and cleared by SetAudioClip; LateUpdate only auto-destroys a controller that
		/// has been played, so a new or newly loaded one stays alive while idle.
		/// </summary>
		bool _hasStartedPlay = false;
		bool _isPause = false;
		Coroutine _fadeCoroutine;
		float _basicVolume = 1;
		float _volumeScale = 1;
		public delegate void OnControllerDestroy(AudioController controller);
		public delegate void OnSetAudioClip(AudioController controller, AudioClip newClip, AudioClip oldClip);

		public event OnControllerDestroy onControllerDestroy;
		public event OnSetAudioClip onSetAudioClip;

		public bool autoDestroy = true;

		public AudioController()
		{
		}

		public static AudioController Create()
		{
			return Create("NewAudioController");
		}

		public static AudioController Create(string name)
		{
			GameObject go = new GameObject(name);
			AudioController controller = go.AddComponent<AudioController>();
			return controller;
		}

		/// <summary>
		/// Changing the type only recomputes volume; spatialBlend and ignoreListenerVolume are set
		/// per type only in SetAudioClip.
		/// </summary>
		public AudioType audioType
		{
			set
			{
				if (_audioType != value)
				{
					_audioType = value;
					UpdateVolume();
				}
			}

			get
			{
				return _audioType;
			}
		}

		public AudioSource audioSource
		{
			get
			{
				if (_audioSource == null)
				{
					_audioSource = GetComponent<AudioSource>();
				}
				return _audioSource;
			}
		}

		public AudioClip clip
		{
			get
			{
				if (audioSource != null)
				{
					return audioSource.clip;
				}
				return null;
			}
		}

		public float baseVolume
		{
			set
			{
				_basicVolume = value;
				UpdateVolume();
			}

			get
			{
				return _basicVolume;
			}
		}

		public float clipLength
		{
			get
			{
				if (clip != null)
				{
					return clip.length;
				}
				return 0;
			}
		}

		public float currTime
		{
			get
			{
				if (audioSource != null)
				{
					return audioSource.time;
				}
				return 0;
			}
		}

		/// <summary>
		/// Example: 3 seconds into a 12 second clip gives 3 / 12 = 0.25.
		/// </summary>
		public float normalizeTime
		{
			get
			{
				if (clip != null)
				{
					return currTime / clipLength;
				}
				return 0;
			}
		}

		public bool hasStartedPlay
		{
			get
			{
				return _hasStartedPlay;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (audioSource != null)
				{
					return audioSource.isPlaying;
				}
				return false;
			}
		}

		public bool isPause
		{
			get
			{
				return _isPause;
			}
		}

		void Awake()
		{
			audioSource.rolloffMode = AudioManager.defualtSourceRolloffMode;
			audioSource.minDistance = AudioManager.defualtMin3dSourceDistance;
			audioSource.maxDistance = AudioManager.defualtMax3dSourceDistance;

			SolneNo.Audio.AudioManager.Instance.AudioControllerRegister(this);
		}

		void LateUpdate()
		{
			if (hasStartedPlay && autoDestroy)
			{
				// A paused source normally keeps a non-zero time, so pausing does not trigger
				// destruction.
				if (!isPlaying && currTime == 0)
				{
					UnityEngine.GameObject.Destroy(gameObject);
				}
			}
		}

		void OnDestroy()
		{
			if (onControllerDestroy != null)
			{
				onControllerDestroy(this);
			}
		}

		/// <summary>
		/// A null clip is ignored. Otherwise playback stops, play, pause and scale state reset, and
		/// the type is written to the field so the setter's volume update is skipped; UpdateVolume
		/// runs once at the end, after onSetAudioClip has reported the new and old clip.
		/// </summary>
		public void SetAudioClip(AudioClip clip, float basicVolume, bool loop, AudioType type)
		{
			if (clip == null)
			{
				return;
			}
			AudioClip oldClip = audioSource.clip;
			if (audioSource.isPlaying)
			{
				Stop();
			}
			audioSource.clip = clip;
			audioSource.loop = loop;
			_hasStartedPlay = false;
			_isPause = false;
			_basicVolume = basicVolume;
			_volumeScale = 1;

			_audioType = type;

			// Sound is fully 3D, while SFX and BGM are 2D; BGM also ignores AudioListener.volume,
			// which AudioManager uses as the global sound volume, so BGM loudness comes only from
			// baseVolume.
			switch (audioType)
			{
				case AudioType.Sound:
					{
						audioSource.ignoreListenerVolume = false;
						audioSource.spatialBlend = 1;
						break;
					}
				case AudioType.SFX:
					{
						audioSource.ignoreListenerVolume = false;
						audioSource.spatialBlend = 0;
						break;
					}
				case AudioType.BGM:
					{
						audioSource.ignoreListenerVolume = true;
						audioSource.spatialBlend = 0;
						break;
					}
			}

			if (onSetAudioClip != null)
			{
				onSetAudioClip(this, audioSource.clip, oldClip);
			}

			UpdateVolume();
		}

		public void SetParent(Transform parentTransform)
		{
			// The default local position is Vector3.one, not zero.
			SetParent(parentTransform, Vector3.one);
		}

		public void SetParent(Transform parentTransform, Vector3 localPosition)
		{
			this.transform.SetParent(parentTransform);
			this.transform.localPosition = localPosition;
		}

		void UpdateVolume()
		{
			audioSource.volume = _basicVolume * _volumeScale;
		}

		/// <summary>
		/// Does not change the clip or set hasStartedPlay, so one-shots alone never trigger
		/// auto-destroy.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			audioSource.PlayOneShot(clip, volumeScale);
		}

		public AudioController Play()
		{
			return Play(1);
		}

		public AudioController Play(float volumeScale)
		{
			if (clip == null)
			{
				return this;
			}

			_volumeScale = volumeScale;
			UpdateVolume();

			// A paused source resumes where it stopped instead of being played anew.
			if (isPause)
			{
				audioSource.UnPause();
				_isPause = false;
			}
			else
			{
				audioSource.Play();
			}
			_hasStartedPlay = true;
			return this;
		}

		public AudioController Pause()
		{
			if (clip == null)
			{
				return this;
			}
			if (isPlaying)
			{
				audioSource.Pause();
				_isPause = true;
			}
			return this;
		}

		/// <summary>
		/// hasStartedPlay stays set, so an auto-destroy controller is destroyed in a later
		/// LateUpdate once the source reports it is not playing and its time is 0.
		/// </summary>
		public AudioController Stop()
		{
			audioSource.Stop();
			_isPause = false;
			return this;
		}

		public bool isFading
		{
			get
			{
				return _fadeCoroutine != null;
			}
		}

		public AudioController FadeInPlay(float fadeDelay, float fadeInTime)
		{
			if (clip == null)
			{
				return this;
			}

			// Cancelling the previous fade leaves _volumeScale where it stopped; the new fade then
			// starts from its own start value.
			if (_fadeCoroutine != null)
			{
				StopCoroutine(_fadeCoroutine);
				_fadeCoroutine = null;
			}
			_fadeCoroutine = StartCoroutine(FadeAudio(fadeInTime, fadeDelay, FadeType.FadeIn));
			return this;
		}

		public AudioController FadeOutStop(float fadeDelay, float fadeOutTime)
		{
			if (clip == null)
			{
				return this;
			}

			if (_fadeCoroutine != null)
			{
				StopCoroutine(_fadeCoroutine);
				_fadeCoroutine = null;
			}
			_fadeCoroutine = StartCoroutine(FadeAudio(fadeOutTime, fadeDelay, FadeType.FadeOut));
			return this;
		}

		public IEnumerator FadeAudio(float timer, float delay, FadeType fadeType)
		{
			float startV = fadeType == FadeType.FadeIn ? 0 : 1;
			float endV = fadeType == FadeType.FadeIn ? 1 : 0;

			return FadeAudio(timer, delay, fadeType, startV, endV);
		}

		public IEnumerator FadeAudio(float timer, float delay, FadeType fadeType, float startV, float endV)
		{
			float elapsedTime = 0f;
			float duration = timer + delay;
			if (fadeType == FadeType.FadeOut && !isPlaying && currTime == 0)
			{
				// Fading out a stopped source skips to the end: the loop still runs one frame,
				// which sets the scale to endV and calls Stop.
				elapsedTime = duration;
			}
			while (elapsedTime <= duration)
			{
				elapsedTime += Time.deltaTime;
				if (elapsedTime >= delay)
				{
					if (fadeType == FadeType.FadeIn && !isPlaying)
					{
						// Play sets the scale to 1, but the lerp below overwrites it in the same
						// frame.
						Play();
					}
					float value = 1;
					if (timer > 0)
					{
						// Example: with delay 0.5, timer 2 and elapsed 1.5 the value is 0.5,
						// giving a fade-in scale of 0.5; Mathf.Lerp clamps values past 1, so the
						// last frame lands on endV.
						value = (elapsedTime - delay) / timer;
					}
					_volumeScale = Mathf.Lerp(startV, endV, value);

					UpdateVolume();
					if (fadeType == FadeType.FadeOut && value >= 1)
					{
						Stop();
					}
				}
				yield return 0;
			}

			_fadeCoroutine = null;
		}
	}//End of class
}//End of namespace
