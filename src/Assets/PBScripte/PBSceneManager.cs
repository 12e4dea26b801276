using System.Collections;
using UnityEngine;

public class PBSceneManager : MonoBehaviour
{
	[SerializeField]
	private MediaPlayerCtrl m_movie;
	[SerializeField]
	private AudioSource m_music;

	private bool m_playing = false;
	private int m_savedPosition = -1;

	public void StartMovie()
	{
		// Root deactivated the chapter's content before starting it
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
		m_movie.SeekTo((int)(SeekPosition() * 1000));
		m_movie.Play();
		m_music.Play();
		m_playing = true;
		Debugging.Info("StartMovie at " + SeekPosition());

		StartAction callback = Root.Instance.StartCallback;
		if (callback != null)
		{
			callback();
		}
	}

	// keeps the position while the movie moves on: not after its end, when Root may have reset it for the next chapter
	private void Update()
	{
		int position = m_movie.GetSeekPosition();
		if (m_playing && position != m_savedPosition)
		{
			m_savedPosition = position;
			PlayerPrefs.SetInt("VideoSeek", position);
		}
	}

	public float SeekPosition()
	{
		return PlayerPrefs.GetInt("VideoSeek", 0) / 1000f;
	}

	public void ResetSeekPosition()
	{
		PlayerPrefs.SetInt("VideoSeek", 0);
	}

	// runs on Root: stops early if the chapter's scene is gone
	public IEnumerator MusicFader(float seconds)
	{
		float rest = seconds;
		while (rest > 0f && m_music != null)
		{
			if (rest < 2f)
			{
				m_music.volume = rest / 2f;
			}
			if (!Root.Instance.isPaused)
			{
				rest -= Time.deltaTime;
			}
			yield return null;
		}
		if (m_music != null)
		{
			m_music.volume = 0f;
			m_music.Stop();
		}
	}
}
