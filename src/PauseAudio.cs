using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class PauseAudio : MonoBehaviour {
	
	/// <summary>
	/// Registry of every live PauseAudio, added in Awake and removed in OnDestroy, so PauseAll
	/// reaches all of them.
	/// </summary>
	public static List<PauseAudio> Instance = new List<PauseAudio>();
	
	/// <summary>
	/// The last state passed to PauseAll.
	/// </summary>
	public static bool Paused = false;

	[SerializeField]
	private List<AudioSource> 	m_audioSource;
	[SerializeField]
	private MediaPlayerCtrl		m_videoPlayer;
	
	private int					m_seekPosition;

	private void Awake() {
		Instance.Add(this);
	}
	
	private void OnDestroy() {
		Instance.Remove(this);
	}
	
	/**
	*   Forward pauseRequest from this.Pause to following components
	**/
	public void Pause(bool onOff) {
		// Pause all audio sources linked to this PauseAudio
		foreach (var audio in m_audioSource) {
			if (audio != null) {
				if (onOff) {
					audio.Pause();
				} else {
					audio.UnPause();
				}
			}
		}
		// Pause the VideoPlayer linked to this PauseAudio
		if(m_videoPlayer) {
			if(onOff) {
				m_videoPlayer.Pause();
			} else {
				// Unpausing resumes the video with Play.
				m_videoPlayer.Play();
			}
		}
	}
	
	/**
	*	Pause all objects with PauseAudio component
	**/
	
	public static void PauseAll(bool pauseOn) {
		Paused = pauseOn;
		foreach(var pausable in Instance) {
			pausable.Pause(pauseOn);
		}
	}
}
