/*
 * Loops the menu music from Start. SlowMute lowers the volume by one per second, so full volume
 * fades within a second, then stops the music.
 */
using System.Collections;
using UnityEngine;

public class StartMenuAudio : MonoBehaviour
{
	[SerializeField]
	private AudioSource m_music;

	private void Start()
	{
		m_music.loop = true;
		m_music.Play();
	}

	public void SlowMute()
	{
		StartCoroutine(SlowMuteCo());
	}

	private IEnumerator SlowMuteCo()
	{
		while (m_music.volume > 0f)
		{
			m_music.volume = Mathf.Max(0f, m_music.volume - Time.deltaTime);
			yield return null;
		}
		m_music.Stop();
	}
}
