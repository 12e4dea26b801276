// Stand-in for the MediaPlayerCtrl video plug-in: no picture; while it plays, its position (in milliseconds)
// advances with the game's time, up to the movie's end.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	[SerializeField] int m_duration;
	bool m_playing;
	float m_position;

	public void Play() { m_playing = true; }
	public void Pause() { m_playing = false; }
	public void SeekTo(int milliseconds) { m_position = milliseconds; }
	public int GetSeekPosition() => (int)m_position;

	void Update()
	{
		if (m_playing)
		{
			m_position += Time.deltaTime * 1000f;
			if (m_position >= m_duration)
			{
				m_position = m_duration;
				m_playing = false;
			}
		}
	}
}
