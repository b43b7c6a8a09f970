/*
 * Tracks every AudioController, which each register themselves in Awake, and hands out controllers
 * for background music, positional sounds and 2D one-shot effects. Clips load from Resources
 * through a two-way path and clip cache, and a clip-to-controllers index is kept current from
 * controller events; when the last controller holding a clip leaves, that clip's cache entries are
 * dropped. Mute and volume settings persist in PlayerPrefs. Sound and SFX volume goes through the
 * global AudioListener.volume, while BGM sources ignore it and get their base volume from
 * bgmVolume instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.Audio
{
	[RequireComponent(typeof(AudioListener))]
	public class AudioManager : Singleton<AudioManager>
	{
		/// <summary>
		/// PlayerPrefs keys; mute flags are stored as 1 or 0.
		/// </summary>
		static string Bgm_Mute_Key = "AudioBgmMute";
		static string Bgm_Volume_Key = "AudioBgmVolume";
		static string Sound_Mute_Key = "AudioSoundMute";
		static string Sound_Volume_Key = "AudioSoundVolume";

		static float _bgmVolume = 1;

		/// <summary>
		/// Applied by each AudioController in its own Awake.
		/// </summary>
		public static AudioRolloffMode defualtSourceRolloffMode = AudioRolloffMode.Linear;
		public static float defualtMin3dSourceDistance = 1;
		public static float defualtMax3dSourceDistance = 20;

		AudioListener _mainAudioListener;
		AudioPlayerListener _playerListener;

		/// <summary>
		/// Shared SFX controller for one-shots; it never auto-destroys and GetEmptyAudioController
		/// never hands it out for reuse.
		/// </summary>
		public AudioController sfx2dController;
		public List<AudioController> listAudioController = new List<AudioController>();

		/// <summary>
		/// Filled only when LoadAudioClip is called with loadIntoDict true.
		/// </summary>
		Dictionary<AudioClip, string> _dictAudioClipToAssetPath = new Dictionary<AudioClip, string>();
		Dictionary<string, AudioClip> _dictAssetPathToAudioClip = new Dictionary<string, AudioClip>();

		/// <summary>
		/// Clip to the controllers currently holding it, maintained by OnSetAudioClip and
		/// OnControllerDestroy.
		/// </summary>
		Dictionary<AudioClip, List<AudioController>> _dictAudioClipToController = new Dictionary<AudioClip, List<AudioController>>();

		public AudioManager()
		{
		}

		public AudioListener audioListener
		{
			get
			{
				if (_mainAudioListener == null)
				{
					_mainAudioListener = GetComponent<AudioListener>();
					// The listener is only re-enabled when the cached reference is null, not on
					// every access.
					_mainAudioListener.enabled = true;
				}
				return _mainAudioListener;
			}
		}

		public AudioPlayerListener playerListener
		{
			get
			{
				return _playerListener;
			}
		}

		/// <summary>
		/// Sound volume is applied at once to AudioListener.volume, or 0 when muted; BGM settings
		/// are only stored, because BGM sources ignore the listener volume and read bgmVolume when
		/// they are started.
		/// </summary>
		void Awake()
		{
			// Bgm
			_isBgmMute = PlayerPrefs.GetInt(Bgm_Mute_Key, 0) == 1;
			_bgmVolume = PlayerPrefs.GetFloat(Bgm_Volume_Key, 1);

			// Sound
			_isSoundMute = PlayerPrefs.GetInt(Sound_Mute_Key, 0) == 1;

			if (isSoundMute)
			{
				AudioListener.volume = 0;
			}
			else
			{
				AudioListener.volume = PlayerPrefs.GetFloat(Sound_Volume_Key, 1);
			}

			_mainAudioListener = GetComponent<AudioListener>();
			_mainAudioListener.enabled = true;

			sfx2dController = AudioController.Create("SFX2D");
			// The child ends up at local position Vector3.one, the SetParent default.
			sfx2dController.SetParent(this.transform);
			sfx2dController.audioType = AudioType.SFX;
			sfx2dController.autoDestroy = false;
		}

		/// <summary>
		/// A cached path returns the cached clip whatever loadIntoDict says; a miss loads from
		/// Resources, and a failed load is logged and returns null without caching.
		/// </summary>
		public AudioClip LoadAudioClip(string path, bool loadIntoDict = true)
		{
			AudioClip clip = null;
			if (_dictAssetPathToAudioClip.ContainsKey(path))
			{
				clip = _dictAssetPathToAudioClip[path];
			}
			else
			{
				clip = Resources.Load<AudioClip>(path);
				if (clip == null)
				{
					Debug.Log("LoadAudioClip Error: Can not load audio clip from: " + path);
				}
				else
				{
					if (loadIntoDict)
					{
						_dictAssetPathToAudioClip.Add(path, clip);
						_dictAudioClipToAssetPath.Add(clip, path);
					}
				}
			}
			return clip;
		}

		/// <summary>
		/// Returns the first match in registration order and compares clip names, not asset paths.
		/// </summary>
		public AudioController GetAudioControllerByName(string clipName, AudioType type)
		{
			for (int i = 0; i < listAudioController.Count; i++)
			{
				if (listAudioController[i].audioType == type && listAudioController[i].clip != null)
				{
					if (listAudioController[i].clip.name == clipName)
					{
						return listAudioController[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Only cached paths resolve, so a path loaded with loadIntoDict false, or whose cache
		/// entry was dropped, reports false.
		/// </summary>
		public bool IsAudioPlaying(string path, AudioType audioType)
		{
			AudioClip clip = null;
			if (_dictAssetPathToAudioClip.ContainsKey(path))
			{
				clip = _dictAssetPathToAudioClip[path];
			}
			return IsAudioPlaying(clip, audioType);
		}

		public bool IsAudioPlaying(AudioClip clip, AudioType audioType)
		{
			if (clip != null)
			{
				if (_dictAudioClipToController.ContainsKey(clip))
				{
					List<AudioController> list = _dictAudioClipToController[clip];
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].audioType == audioType && list[i].isPlaying)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public AudioController GetControllerByClip(AudioClip clip)
		{
			// Dictionary.ContainsKey throws ArgumentNullException for a null clip; otherwise this
			// returns the first controller that took the clip.
			if (_dictAudioClipToController.ContainsKey(clip))
			{
				if (_dictAudioClipToController[clip].Count > 0)
				{
					return _dictAudioClipToController[clip][0];
				}
			}
			return null;
		}

		public List<AudioController> GetControllerListByClip(AudioClip clip)
		{
			if (_dictAudioClipToController.ContainsKey(clip))
			{
				// Returns the index's own list rather than a copy, so callers see later changes.
				return _dictAudioClipToController[clip];
			}
			return null;
		}

		/// <summary>
		/// Creates the player listener on the first call and only re-parents it on later calls; the
		/// main listener is disabled so one listener stays active.
		/// </summary>
		public void SetPlayerListener(Transform parentTransform)
		{
			if (parentTransform == null)
			{
				throw new System.ArgumentNullException("parentTransform");
			}

			if (_playerListener == null)
			{
				GameObject go = new GameObject("PlayerListener");
				_playerListener = go.AddComponent<AudioPlayerListener>();
				_playerListener.onPlayerDestroy += OnPlayerListenerDestroy;
			}

			_playerListener.transform.SetParent(parentTransform);

			_mainAudioListener.enabled = false;
		}

		/// <summary>
		/// Called from the player listener's OnDestroy to hand listening back to the manager's own
		/// listener.
		/// </summary>
		void OnPlayerListenerDestroy(AudioPlayerListener listener)
		{
			_playerListener = null;

			if (_mainAudioListener != null)
			{
				_mainAudioListener.enabled = true;
			}
		}

		static bool _isSoundMute;

		/// <summary>
		/// Acts only on a real change; unmuting restores the saved sound volume rather than the
		/// value the listener had before muting.
		/// </summary>
		public static bool isSoundMute
		{
			set
			{
				if (_isSoundMute != value)
				{
					_isSoundMute = value;
					PlayerPrefs.SetInt(Sound_Mute_Key, _isSoundMute ? 1 : 0);
					PlayerPrefs.Save();
					if (_isSoundMute)
					{
						AudioListener.volume = 0;
					}
					else
					{
						AudioListener.volume = PlayerPrefs.GetFloat(Sound_Volume_Key, 1);
					}
				}
			}

			get
			{
				return _isSoundMute;
			}
		}

		/// <summary>
		/// The value is saved even while muted and takes effect when unmuted; the getter reports 0
		/// while muted.
		/// </summary>
		public static float soundVolume
		{
			set
			{
				PlayerPrefs.SetFloat(Sound_Volume_Key, value);
				PlayerPrefs.Save();

				if (isSoundMute)
				{
					AudioListener.volume = 0;
				}
				else
				{
					AudioListener.volume = value;
				}
			}

			get
			{
				if (isSoundMute)
				{
					return 0;
				}

				return AudioListener.volume;
			}
		}

		static bool _isBgmMute;

		public static bool isBgmMute
		{
			set
			{
				if (_isBgmMute != value)
				{
					_isBgmMute = value;
					PlayerPrefs.SetInt(Bgm_Mute_Key, _isBgmMute ? 1 : 0);
					PlayerPrefs.Save();

					AudioManager.Instance.UpdateAllBGM();
				}
			}

			get
			{
				return _isBgmMute;
			}
		}

		/// <summary>
		/// The getter returns 0 while muted, which UpdateAllBGM uses to silence or restore every
		/// BGM controller.
		/// </summary>
		public static float bgmVolume
		{
			set
			{
				if (_bgmVolume != value)
				{
					_bgmVolume = value;
					PlayerPrefs.SetFloat(Bgm_Volume_Key, _bgmVolume);
					PlayerPrefs.Save();

					AudioManager.Instance.UpdateAllBGM();
				}
			}

			get
			{
				if (isBgmMute)
				{
					return 0;
				}
				return _bgmVolume;
			}
		}

		/// <summary>
		/// Sets each BGM controller's base volume to bgmVolume alone; the per-call volume factor
		/// given to PlayBgm is not part of this value.
		/// </summary>
		void UpdateAllBGM()
		{
			foreach (AudioController controller in listAudioController)
			{
				if (controller.audioType == AudioType.BGM)
				{
					controller.baseVolume = bgmVolume;
				}
			}
		}

		public bool IsBgmPlaying(string path)
		{
			return IsAudioPlaying(path, AudioType.BGM);
		}

		public bool IsBgmPlaying(AudioClip clip)
		{
			return IsAudioPlaying(clip, AudioType.BGM);
		}

		public AudioController PlayBgm(string path, float volume = 1)
		{
			AudioClip clip = LoadAudioClip(path);

			return PlayBgm(clip, volume);
		}

		public AudioController PlayBgm(string path, float volume, float fadeDelay, float fadeTime)
		{
			AudioClip clip = LoadAudioClip(path);

			return PlayBgm(clip, volume, fadeDelay, fadeTime, fadeDelay, fadeTime);
		}

		public AudioController PlayBgm(string path, float volume, float fadeInDelay, float fadeInTime, float fadeOutDelay, float fadeOutTime)
		{
			AudioClip clip = LoadAudioClip(path);

			return PlayBgm(clip, volume, fadeInDelay, fadeInTime, fadeOutDelay, fadeOutTime);
		}

		public AudioController PlayBgm(AudioClip clip, float volume = 1)
		{
			// Default crossfade: no delay and a 1 second fade.
			return PlayBgm(clip, volume, 0, 1);
		}

		public AudioController PlayBgm(AudioClip clip, float volume, float fadeDelay, float fadeTime)
		{
			return PlayBgm(clip, volume, fadeDelay, fadeTime, fadeDelay, fadeTime);
		}

		/// <summary>
		/// Fades out every playing BGM, then fades a looping controller in from silence. Base
		/// volume is volume times bgmVolume: for example 0.8 times 0.5 gives 0.4, or 0 while BGM is
		/// muted.
		/// </summary>
		public AudioController PlayBgm(AudioClip clip, float volume, float fadeInDelay, float fadeInTime, float fadeOutDelay, float fadeOutTime)
		{
			if (clip == null)
			{
				Debug.Log("PlayBgm Error: null audio clip");
				return null;
			}

			foreach (AudioController controller in listAudioController)
			{
				if (controller.audioType == AudioType.BGM && controller.isPlaying)
				{
					controller.FadeOutStop(fadeOutDelay, fadeOutTime);
				}
			}
			// Controllers still fading out are playing, so they are not picked for reuse.
			AudioController bgmController = GetEmptyAudioController();

			bgmController.name = "BGM_" + clip.name;
			bgmController.SetAudioClip(clip, volume * bgmVolume, true, AudioType.BGM);

			bgmController.FadeInPlay(fadeInDelay, fadeInTime);

			bgmController.SetParent(this.transform);

			return bgmController;
		}

		public void StopAllBgm()
		{
			foreach (AudioController controller in listAudioController)
			{
				if (controller.audioType == AudioType.BGM && controller.isPlaying)
				{
					controller.Stop();
				}
			}
		}

		public AudioController GetBgmByName(string clipName)
		{
			return GetAudioControllerByName(clipName, AudioType.BGM);
		}

		public AudioController PlaySound(string path, float volume = 1, bool loop = false, bool autoDestroy = true, Transform parentTransform = null)
		{
			AudioClip clip = LoadAudioClip(path);

			return PlaySound(clip, volume, loop, autoDestroy, parentTransform);
		}

		public AudioController PlaySound(string path, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true, Transform parentTransform = null)
		{
			AudioClip clip = LoadAudioClip(path);

			return PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
		}

		public AudioController PlaySound(AudioClip clip, float volume = 1, bool loop = false, bool autoDestroy = true, Transform parentTransform = null)
		{
			return PlaySound(clip, volume, loop, 0, 0, autoDestroy, parentTransform);
		}

		/// <summary>
		/// A null parentTransform puts the controller at the scene root, where Vector3.one becomes
		/// its world position. With fadeDelay and fadeTime of 0, StartCoroutine runs the fade up to
		/// its first yield at once, so playback begins at full scale before this returns.
		/// </summary>
		public AudioController PlaySound(AudioClip clip, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true, Transform parentTransform = null)
		{
			if (clip == null)
			{
				Debug.Log("PlaySound Error: null audio clip");
				return null;
			}

			AudioController controller = GetEmptyAudioController();

			controller.SetParent(parentTransform);

			controller.name = "Sound_" + clip.name;
			controller.SetAudioClip(clip, volume, loop, AudioType.Sound);

			controller.FadeInPlay(fadeDelay, fadeTime);

			controller.autoDestroy = autoDestroy;

			return controller;
		}

		public AudioController GetSoundByName(string clipName)
		{
			return GetAudioControllerByName(clipName, AudioType.Sound);
		}

		public void PlaySfx2D(string path, float volumeScale = 1)
		{
			// One-shot clips are loaded without caching.
			AudioClip clip = LoadAudioClip(path, false);
			PlaySfx2D(clip, volumeScale);
		}

		public void PlaySfx2D(AudioClip clip, float volumeScale = 1)
		{
			if (clip == null)
			{
				Debug.Log("PlaySfx2D Error: null audio clip");
				return;
			}
			sfx2dController.PlayOneShot(clip, volumeScale);
		}

		public void StopAllSfx()
		{
			sfx2dController.Stop();
		}

		/// <summary>
		/// forceNew skips the search. Otherwise the first controller other than sfx2dController
		/// that has no clip, or that does not auto-destroy and is neither playing nor paused, is
		/// reused. If none is found, a new one is created, and it registers itself through its
		/// Awake.
		/// </summary>
		public AudioController GetEmptyAudioController(bool forceNew = false)
		{
			AudioController controller = null;
			if (!forceNew)
			{
				for (int i = 0; i < listAudioController.Count; i++)
				{
					AudioController tmp = listAudioController[i];
					if (tmp != sfx2dController)
					{
						if (tmp.clip == null)
						{
							controller = tmp;
							break;
						}
						else if (!tmp.autoDestroy && !tmp.isPlaying && !tmp.isPause)
						{
							controller = tmp;
							break;
						}
					}
				}
			}

			if (controller == null)
			{
				controller = AudioController.Create();
			}

			return controller;
		}

		/// <summary>
		/// Duplicates are ignored, so each controller's events are subscribed once.
		/// </summary>
		public void AudioControllerRegister(AudioController controller)
		{
			if (!listAudioController.Contains(controller))
			{
				controller.onControllerDestroy += OnControllerDestroy;
				controller.onSetAudioClip += OnSetAudioClip;

				listAudioController.Add(controller);
			}
		}

		void OnControllerDestroy(AudioController controller)
		{
			if (listAudioController.Contains(controller))
			{
				listAudioController.Remove(controller);

				if (controller.clip != null)
				{
					if (_dictAudioClipToController.ContainsKey(controller.clip))
					{
						if (_dictAudioClipToController[controller.clip].Contains(controller))
						{
							_dictAudioClipToController[controller.clip].Remove(controller);
						}

						// When no controller holds the clip any more, both cache directions are
						// cleared, so the next LoadAudioClip reloads it from Resources.
						if (_dictAudioClipToController[controller.clip].Count == 0)
						{
							_dictAudioClipToController.Remove(controller.clip);

							if (_dictAudioClipToAssetPath.ContainsKey(controller.clip))
							{
								if (_dictAudioClipToAssetPath.ContainsKey(controller.clip))
								{
									string path = _dictAudioClipToAssetPath[controller.clip];
									_dictAssetPathToAudioClip.Remove(path);
								}
								_dictAudioClipToAssetPath.Remove(controller.clip);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the controller from the old clip's list to the new one with the same cleanup as
		/// OnControllerDestroy. Setting the same clip again removes and re-adds the controller, and
		/// if it was the only holder, that clip's path cache entries are dropped.
		/// </summary>
		void OnSetAudioClip(AudioController controller, AudioClip newClip, AudioClip oldClip)
		{
			if (oldClip != null)
			{
				if (_dictAudioClipToController.ContainsKey(oldClip))
				{
					if (_dictAudioClipToController[oldClip].Contains(controller))
					{
						_dictAudioClipToController[oldClip].Remove(controller);
					}

					if (_dictAudioClipToController[oldClip].Count == 0)
					{
						_dictAudioClipToController.Remove(oldClip);

						if (_dictAudioClipToAssetPath.ContainsKey(oldClip))
						{
							if (_dictAudioClipToAssetPath.ContainsKey(oldClip))
							{
								string path = _dictAudioClipToAssetPath[oldClip];
								_dictAssetPathToAudioClip.Remove(path);
							}
							_dictAudioClipToAssetPath.Remove(oldClip);
						}
					}
				}
			}
			if (newClip != null)
			{
				if (!_dictAudioClipToController.ContainsKey(newClip))
				{
					_dictAudioClipToController.Add(newClip, new List<AudioController>());
				}
				if (!_dictAudioClipToController[newClip].Contains(controller))
				{
					_dictAudioClipToController[newClip].Add(controller);
				}
			}
		}
	}//End of class
}//End of namespace
