/*
 * Keeps a single particle-system curtain that persists across scene loads and is reached through
 * Instance; any later copy logs an error and destroys itself after 0.1 s. TriggerCurtain starts
 * the effect, and IsPlaying and ParticleCount let callers wait for it to end.
 */
using UnityEngine;

public class BlowballCurtainController : MonoBehaviour
{
    [SerializeField]
    ParticleSystem m_particleSystem = null;

    private static BlowballCurtainController _instance;
    public static BlowballCurtainController Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        if (_instance != null)
        {
            Debugging.Error("BlowballCurtainController is a singleton");
            Destroy(gameObject, 0.1f);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void TriggerCurtain()
    {
        m_particleSystem.Play();
    }

	public bool IsPlaying()
	{
        return m_particleSystem.isPlaying;
	}

	public int ParticleCount()
	{
        return m_particleSystem.particleCount;
	}
}
