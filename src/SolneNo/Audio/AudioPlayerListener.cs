/*
 * Component with a required AudioListener that AudioManager places under a player transform; on
 * destroy it disables its listener and raises onPlayerDestroy so AudioManager can re-enable its
 * own listener.
 */
using UnityEngine;

namespace SolneNo.Audio
{
	[RequireComponent(typeof(AudioListener))]
	public class AudioPlayerListener : MonoBehaviour
	{
		AudioListener _audioListener;
		public delegate void OnPlayerDestroy(AudioPlayerListener playerListener);

		public event OnPlayerDestroy onPlayerDestroy;

		public AudioPlayerListener()
		{
		}

		public AudioListener audioListener
		{
			get
			{
				return _audioListener;
			}
		}

		void Awake()
		{
			_audioListener = GetComponent<AudioListener>();
		}

		void Update()
		{
		}

		void OnDestroy()
		{
			_audioListener.enabled = false;
			if (onPlayerDestroy != null)
			{
				onPlayerDestroy(this);
			}
		}
	}//End of class
}//End of namespace
