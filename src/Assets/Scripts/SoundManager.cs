/*
 * Plays the game's sound effects through three audio sources: one for success, one for
 * invulnerability and one for every other effect. Scripts reach it through the static Instance set
 * in Awake and pick a sound by enum. Each call replaces the source's clip, so a new effect cuts
 * off one still playing on the same source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public enum SoundType { obstacle, success, streak, dandelion, boost, looping }
	public enum InvulnerabilityType { start, loop, end }

	[SerializeField]
	private AudioSource m_effects;
	[SerializeField]
	private AudioSource m_success;
	[SerializeField]
	private AudioSource m_invulnerability;

	[SerializeField]
	private AudioClip m_obstacleClip;
	[SerializeField]
	private AudioClip m_successClip;
	[SerializeField]
	private AudioClip m_streakClip;
	[SerializeField]
	private AudioClip m_dandelionClip;
	[SerializeField]
	private AudioClip m_boostClip;
	[SerializeField]
	private AudioClip m_loopingClip;

	[SerializeField]
	private AudioClip m_invulnerabilityStart;
	[SerializeField]
	private AudioClip m_invulnerabilityLoop;
	[SerializeField]
	private AudioClip m_invulnerabilityEnd;

	private static SoundManager _instance;
	public static SoundManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Reports whether the success sound is still playing; it has its own source, so no other
	/// effect cuts it short.
	/// </summary>
	public bool isPlayingSuccess
	{
		get { return m_success.isPlaying; }
	}

	private void Awake()
	{
		// A second SoundManager logs an error but still takes over Instance.
		if (_instance != null)
		{
			Debugging.Error("SoundManager is a singleton");
		}
		_instance = this;
	}

	public void PlaySound(SoundType type)
	{
		if (type == SoundType.success)
		{
			Play(m_success, m_successClip, false);
			return;
		}
		Play(m_effects, EffectClip(type), false);
	}

	public void InvulnerabilitySound(InvulnerabilityType type)
	{
		switch (type)
		{
			case InvulnerabilityType.start:
				Play(m_invulnerability, m_invulnerabilityStart, false);
				break;
			case InvulnerabilityType.loop:
				Play(m_invulnerability, m_invulnerabilityLoop, true);
				break;
			case InvulnerabilityType.end:
				Play(m_invulnerability, m_invulnerabilityEnd, false);
				break;
		}
	}

	private AudioClip EffectClip(SoundType type)
	{
		switch (type)
		{
			case SoundType.obstacle:
				return m_obstacleClip;
			case SoundType.streak:
				return m_streakClip;
			case SoundType.dandelion:
				return m_dandelionClip;
			case SoundType.boost:
				return m_boostClip;
			// SoundType.looping, and any value not listed above, gets the looping clip.
			default:
				return m_loopingClip;
		}
	}

	private void Play(AudioSource source, AudioClip clip, bool loop)
	{
		source.loop = loop;
		source.clip = clip;
		source.Play();
	}
}
