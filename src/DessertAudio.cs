/*
 * Plays game audio through one component that sits on the AudioManager's GameObject. Clip names
 * come either from an assigned AssetBundle or from resource paths under AudioClips/BGM and
 * AudioClips/SFX. When a bundle is set, each string-based play call first tries
 * LoadClipFromBundle, which caches clips by name. If the bundle lacks the clip, the call falls
 * back to the path form. Init subscribes to the page manager's broadcast events, so opening and
 * closing pages and popups, and clicking their buttons, play UI sounds; OnDestroy removes those
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using SolneNo;
using SolneNo.Audio;
using SolneNo.UI_Page;

public class DessertAudio : MonoBehaviour {
	static private DessertAudio _instance;

	/// <summary>
	/// Finds or adds the component lazily. A destroyed Unity object also compares equal to null, so
	/// a replacement is fetched in that case. Init runs only when the found component is not yet
	/// inited, which keeps the handlers from being subscribed twice.
	/// </summary>
	static public DessertAudio Instance {
		get {
			if (_instance == null) {
				var audioManager = Singleton<AudioManager>.Instance;

				_instance = audioManager.GetComponent<DessertAudio>();
				if (_instance == null) {
					_instance = audioManager.gameObject.AddComponent<DessertAudio>();
				}

				if (!_instance.isInited) {
					_instance.Init(audioManager);
				}
			}
			return _instance;
		}
	}

	public AudioManager audioManager;

	private bool _isInited;
	public bool isInited {
		get {
			return _isInited;
		}
	}

	public bool isSoundMuted {
		get { return AudioManager.isSoundMute; }
		set { AudioManager.isSoundMute = value; }
	}
	public bool isBgmMuted {
		get { return AudioManager.isBgmMute; }
		set { AudioManager.isBgmMute = value; }
	}

	AssetBundle _assetBundle;
	public AssetBundle assetBundle {
		get { return _assetBundle; }
		set { 
			// Each assignment reloads defualtButtonClickSound. Assigning null makes it load from
			// the resource path instead.
			_assetBundle = value;
			LoadDefualtClickSound();
		}
	}
	public bool IsSetupAssetBundle {
		get { return _assetBundle != null; }
	}
	Dictionary<string, AudioClip> _dictBundleAudioClip = new Dictionary<string, AudioClip>();

	public AudioClip defualtButtonClickSound;

	/// <summary>
	/// Every call adds all six handlers again, so each one would fire twice; Instance calls this
	/// only while isInited is false.
	/// </summary>
	public void Init(AudioManager audioManager) {
		this.audioManager = audioManager;

		PageManagerBroadcastEvent.eventOnPageButtonClick += OnPageButtonClick;
		PageManagerBroadcastEvent.eventOnPopupButtonClick += OnPopupButtonClick;
		PageManagerBroadcastEvent.eventOnOpenPage += OnOpenPage;
		PageManagerBroadcastEvent.eventOnClosePage += OnClosePage;
		PageManagerBroadcastEvent.eventOnOpenPopupPage += OnOpenPopupPage;
		PageManagerBroadcastEvent.eventOnClosePopupPage += OnClosePopupPage;
		
		_isInited = true;
	}

	void Start() {
	}

	void Update() {
	}

	/// <summary>
	/// The events are reached through the type, so the handlers must be removed here or they would
	/// keep calling this destroyed component. Components that never subscribed are skipped.
	/// </summary>
	void OnDestroy() {
		if (_isInited) {
			PageManagerBroadcastEvent.eventOnPageButtonClick -= OnPageButtonClick;
			PageManagerBroadcastEvent.eventOnPopupButtonClick -= OnPopupButtonClick;
			PageManagerBroadcastEvent.eventOnOpenPage -= OnOpenPage;
			PageManagerBroadcastEvent.eventOnClosePage -= OnClosePage;
			PageManagerBroadcastEvent.eventOnOpenPopupPage -= OnOpenPopupPage;
			PageManagerBroadcastEvent.eventOnClosePopupPage -= OnClosePopupPage;
		}
	}

	/// <summary>
	/// Returns null for a null or empty name, when no bundle is set, or when the bundle has no such
	/// clip. Misses are not cached, so later calls ask the bundle again.
	/// </summary>
	public AudioClip LoadClipFromBundle(string clipName) {
		if (string.IsNullOrEmpty(clipName)) {
			return null;
		}
		AudioClip clip = null;
		if (IsSetupAssetBundle) {
			if (_dictBundleAudioClip.ContainsKey(clipName)) {
				clip = _dictBundleAudioClip[clipName];
				// A cached clip that has since been destroyed compares equal to null. Its entry is
				// removed here so the Add below does not throw on an existing key.
				if (clip == null) {
					_dictBundleAudioClip.Remove(clipName);
				}
			}
			if (clip == null) {
				clip = _assetBundle.LoadAsset<AudioClip>(clipName);
				if (clip != null) {
					_dictBundleAudioClip.Add(clipName, clip);
				}
			}
		}
		return clip;
	}

	/// <summary>
	/// If a bundle is set but lacks sound_2, the field ends up null.
	/// </summary>
	private void LoadDefualtClickSound() {
		if (IsSetupAssetBundle) {
			defualtButtonClickSound = LoadClipFromBundle("sound_2");
		} else { 
			defualtButtonClickSound = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_2", false);
		}
    }

	public bool IsBgmPlaying(string clipName) {
		if (IsSetupAssetBundle) {
			AudioClip clip = LoadClipFromBundle(clipName);
			if (clip != null) {
				return audioManager.IsBgmPlaying(clip);
			}
		} 
		return audioManager.IsBgmPlaying("AudioClips/BGM/" + clipName);
	}

	public AudioController PlayBgm(string clipName, float volume = 1.0f) {
		return PlayBgm(clipName, volume, 0, 0);
	}

	/// <summary>
	/// String overloads share this pattern: a clip found in the bundle goes to the AudioClip
	/// overload; otherwise the name is prefixed. For example, "title" with no bundle becomes
	/// "AudioClips/BGM/title".
	/// </summary>
	public AudioController PlayBgm(string clipName, float volume, float delay, float fadeTime) {
		if (IsSetupAssetBundle) {
			AudioClip clip = LoadClipFromBundle(clipName);
			if (clip != null) {
				return audioManager.PlayBgm(clip, volume, delay, fadeTime);
			}
		} 
		return audioManager.PlayBgm("AudioClips/BGM/" + clipName, volume, delay, fadeTime);
	}

	public bool IsBgmPlaying(AudioClip clip) {
		return audioManager.IsBgmPlaying(clip);
	}

	public AudioController PlayBgm(AudioClip clip, float volume = 1.0f) {
		return audioManager.PlayBgm(clip, volume, 0, 0);
	}

	public AudioController PlayBgm(AudioClip clip, float volume, float delay, float fadeTime) {
		return audioManager.PlayBgm(clip, volume, delay, fadeTime);
	}

	public AudioController PlaySound(string clipName, float volume = 1.0f, bool loop = false, bool autoDestroy = true, Transform parentTransform = null) {
		if (IsSetupAssetBundle) {
			AudioClip clip = LoadClipFromBundle(clipName);
			if (clip != null) {
				return audioManager.PlaySound(clip, volume, loop, autoDestroy, parentTransform);
			}
		} 
		return audioManager.PlaySound("AudioClips/SFX/" + clipName, volume, loop, autoDestroy, parentTransform);
	}

	public AudioController PlaySound(string clipName, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true, Transform parentTransform = null) {
		if (IsSetupAssetBundle) {
			AudioClip clip = LoadClipFromBundle(clipName);
			if (clip != null) {
				return audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
			}
		}
		return audioManager.PlaySound("AudioClips/SFX/" + clipName, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
	}

	public AudioController PlaySound(string clipName, Vector3 position, float volume = 1.0f, bool loop = false, bool autoDestroy = true) {
		return PlaySound(clipName, position, volume, loop, 0, 0, autoDestroy);
	}

	/// <summary>
	/// This overload passes no parent transform. It moves the returned controller to the world
	/// position after playback starts, and a null controller is returned as is.
	/// </summary>
	public AudioController PlaySound(string clipName, Vector3 position, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true) {
		AudioController ac = null;
		if (IsSetupAssetBundle) {
			AudioClip clip = LoadClipFromBundle(clipName);
			if (clip != null) {
				ac = audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy);
			} else {
				ac = audioManager.PlaySound("AudioClips/SFX/" + clipName, volume, loop, fadeDelay, fadeTime, autoDestroy);
			}
		} else {
			ac = audioManager.PlaySound("AudioClips/SFX/" + clipName, volume, loop, fadeDelay, fadeTime, autoDestroy);
		}

		if (ac != null) {
			ac.transform.position = position;
		}
		return ac;
	}

	public AudioController PlaySound(AudioClip clip, float volume = 1.0f, bool loop = false, bool autoDestroy = true, Transform parentTransform = null) {
		return audioManager.PlaySound(clip, volume, loop, autoDestroy, parentTransform);
	}

	public AudioController PlaySound(AudioClip clip, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true, Transform parentTransform = null) {
		return audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
	}

	public AudioController PlaySound(AudioClip clip, Vector3 position, float volume = 1.0f, bool loop = false, bool autoDestroy = true) {
		return PlaySound(clip, position, volume, loop, 0, 0, autoDestroy);
	}

	public AudioController PlaySound(AudioClip clip, Vector3 position, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true) {
		AudioController ac = audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy);
		if (ac != null) {
			ac.transform.position = position;
		}
		return ac;
	}

	public void PlaySfx2D(string clipName, float volume = 1.0f) {
		if (IsSetupAssetBundle) {
			var clip = LoadClipFromBundle(clipName);
			if (clip != null) {
				audioManager.PlaySfx2D(clip, volume);
				return;
			}
		}
		audioManager.PlaySfx2D("AudioClips/SFX/" + clipName, volume);
	}

	public void PlaySfx2D(AudioClip clip, float volume = 1.0f) {
		audioManager.PlaySfx2D(clip, volume);
	}

	/// <summary>
	/// A null cached clip is reloaded once. If it is still null, playback falls back to PlaySfx2D
	/// by name, which retries the bundle and then the SFX path.
	/// </summary>
	public void PlayDefualtButtonClickSound() {
		if (defualtButtonClickSound == null) {
			LoadDefualtClickSound();
		}

		if (defualtButtonClickSound != null) {
			PlaySfx2D(defualtButtonClickSound);
        } else {
			PlaySfx2D("sound_2");
		}
	}
		
	/// <summary>
	/// Compares exact runtime types, so a subclass of these three pages still plays sound_4.
	/// </summary>
	private void OnOpenPage(Page page) {
		if (page.GetType() != typeof(InventoryPage) && 
			page.GetType() != typeof(FacilityPage) &&
			page.GetType() != typeof(FridgePage)) {
			PlaySfx2D("sound_4");
		} 
	}

	private void OnClosePage(Page page) {
		PlaySfx2D("sound_5");
	}
		
	private void OnOpenPopupPage(PopupPage popup) {
		PlaySfx2D("sound_4");
	}

	private void OnClosePopupPage(PopupPage popup) {
		PlaySfx2D("sound_5");
	}

	void OnPageButtonClick(Page page, Button button) {
		// Removes the (Clone) suffix that Unity adds to instantiated objects. Names are then
		// matched case-sensitively, in order. For example, ConfirmCancel gets sound_13 because the
		// first branch is tested first, and names matching neither list get the default click.
		string buttonName = button.name.Replace("(Clone)", string.Empty);
		if (buttonName.Contains("Confirm") || buttonName.Contains("Yes") || buttonName.Contains("Hire")) {
			PlaySfx2D("sound_13");
		} else if (buttonName.Contains("Back") || buttonName.Contains("Cancel") || buttonName.Contains("Refuse")) {
			PlaySfx2D("sound_14");
		} else {
			PlayDefualtButtonClickSound();
		}
	}

	/// <summary>
	/// Uses the same name rules as OnPageButtonClick, for buttons inside popups.
	/// </summary>
	void OnPopupButtonClick(PopupPage popup, Button button) {
		string buttonName = button.name.Replace("(Clone)", string.Empty);
		if (buttonName.Contains("Confirm") || buttonName.Contains("Yes") || buttonName.Contains("Hire")) {
			PlaySfx2D("sound_13");
		} else if (buttonName.Contains("Back") || buttonName.Contains("Cancel") || buttonName.Contains("Refuse")) {
			PlaySfx2D("sound_14");
		} else {
			PlayDefualtButtonClickSound();
		}
	}
}
