/*
 * Handles the witch's 2D trigger contacts, which are ignored unless the flyer is running. A
 * negative GamePlayObject either enters a hill or, if the player can currently be hit, causes a
 * crash. A crash costs a life, removes a dandelion and plays crash feedback. Touching a
 * "Dandelion"-tagged object plays pickup feedback, updates streak state and a pickup-rate value,
 * then adds a dandelion. Any spawned effect is attached and destroyed after 2 s. Leaving a "Hill"
 * calls LeaveHill. Singletons are fetched lazily and cached.
 */
using UnityEngine;
using System.Collections;

public class WitchCollider : MonoBehaviour
{
    [SerializeField]
    private GameObject m_DandelionVFX;

    [SerializeField]
    private GameObject m_WindhairVFX; //vfx for windhair

    [SerializeField]
    internal GameObject m_CrashVFX;

    [SerializeField]
    private Animation m_pointsCounterAnim;

    [SerializeField]
    private AudioSource m_perfectStreakSound;
    
    private WitchController playercontroller;

    /// <summary>
    /// Fetches the singleton on first use and caches it; the Flyer and SoundManager properties
    /// below work the same way.
    /// </summary>
    private WitchController Playercontroller
    {
        get
        {
            if (playercontroller == null)
            {
                playercontroller = WitchController.Instance;
            }
            return playercontroller;
        }
    }
    private Flyer flyercontroller;

    private Flyer Flyercontroller
    {
        get
        {
            if (flyercontroller == null)
            {
                flyercontroller = Flyer.Instance;
            }
            return flyercontroller;
        }
    }
    private SoundManager soundcontroller;

    private SoundManager Soundcontroller
    {
        get
        {
            if (soundcontroller == null)
            {
                soundcontroller = SoundManager.Instance;
            }
            return soundcontroller;
        }
    }

    float m_LastHitTime;

    /// <summary>
    /// Pickup-rate value passed to the dandelion effect's EffectScaler; it is clamped to at least 5
    /// after each pickup.
    /// </summary>
    float m_Rate = 5; 


    void Awake()
    {
    }

   IEnumerator CheckFollowers()
    {
        yield return new WaitForSeconds(5f);

        Playercontroller.AddDandelion();
    }

    /// <summary>
    /// Sends every Dandelion in the scene toward the witch and adds a life immediately;
    /// CheckFollowers then adds one dandelion 5 s later.
    /// </summary>
    private void MagneticEffect()
    {
        Dandelion[] dandelions = GameObject.FindObjectsOfType<Dandelion>();
        foreach (Dandelion dandelion in dandelions)
        {
            dandelion.m_target = Playercontroller.transform;
            dandelion.FlyToTarget();

        }
        StartCoroutine(CheckFollowers());
        Flyercontroller.AddLife();
    }

    public void PlayPositiFX()
    {
        // The wind-hair effect sits at the witch's origin as a child and is removed after 2 s.
        GameObject effect = GameObject.Instantiate(m_WindhairVFX);
        if (effect != null)
        {
            effect.transform.parent = transform;
            effect.transform.localPosition = Vector3.zero;
            Destroy(effect, 2f);
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Contacts are ignored while the flyer is not running, and boost zones are left to
        // BoostTrigger itself.
        if (!Flyercontroller.FlyerRunning) return;
        if (coll.GetComponent<BoostTrigger>()) return;

        GameObject effect = null;
        Transform trans = transform;
        GamePlayObject obj = coll.GetComponent<GamePlayObject>();

        // Falls back to the parent, so child colliders of an obstacle still count as that
        // obstacle.
        if (obj == null)
        {
            obj = coll.GetComponentInParent<GamePlayObject>();
        }

        if (obj != null && obj.ObjectClass == ObjectClass.negative)
        {
            // special case -> a hill triggers a boost and not a hit
			if (coll.gameObject.tag == "Hill" && coll.GetComponentInChildren<BoostTrigger>()){
				// A hill with a BoostTrigger child hands its effect to the player instead of
				// causing a hit; leaving it is handled in OnTriggerExit2D.
				Playercontroller.EnterHill (coll.GetComponent<Hill> ().hillEffect);
			} else if(!Playercontroller.Invincible && Flyercontroller.FlyerRunning && !Flyercontroller.IsGameOver() && Playercontroller.canSubLife)
				{
					// On a crash, the 1.5 s invulnerability starts first, and the crash effect is
					// attached to the obstacle (trans) instead of the witch.
					Playercontroller.StartInvulnerable (1.5f, false);
					effect = GameObject.Instantiate (m_CrashVFX);
					trans = coll.transform;
					coll.gameObject.tag = "Untagged";
					EnablePositivSubObjects obje = coll.gameObject.GetComponent<EnablePositivSubObjects> ();
					if (obje) {
						obje.DestroySub ();
					}
					Soundcontroller.PlaySound (SoundManager.SoundType.obstacle);
					Playercontroller.RemoveDandelion ();
				CameraShake.Instance.Shake ();
				Flyercontroller.SubLife ();
			}
			
		}
		else if (coll.gameObject.tag == "Dandelion" && Playercontroller.canSubLife)
		{
			effect = GameObject.Instantiate (m_DandelionVFX);

			// The pulse plays only while the counter is visible and idle, so rapid pickups do not
			// restart it.
			if (m_pointsCounterAnim.gameObject.activeInHierarchy && !m_pointsCounterAnim.isPlaying)
			{
				m_pointsCounterAnim.Play ("New_Pulse_Bar");
			}

			EffectScaler scaler = effect.GetComponent<EffectScaler> ();

			BlowballCollider blowBall = coll.gameObject.GetComponent<BlowballCollider> ();

			//first check for perfect streak

			if (blowBall) {
				// A result of 1 plays the perfect-streak reward, clears inStreak and resets m_Rate
				// to 5. A result of 0 records this dandelion's streak number. Any other value
				// clears the streak.
				int streakState = StreakContainer.Instance.IsStreak (blowBall.GetComponent<Dandelion> ());
				if (streakState == 1) {
					Playercontroller.PlayPerfectStreak ();
                    Soundcontroller.PlaySound(SoundManager.SoundType.success);
					WitchController.Instance.inStreak = -1;

                    m_Rate = 5;
                    
                }
                else if (streakState == 0)
                {
                    Soundcontroller.PlaySound(SoundManager.SoundType.streak);
					WitchController.Instance.inStreak = blowBall.GetComponent<Dandelion>().streakNum;
				}
				else
				{
						Soundcontroller.PlaySound (SoundManager.SoundType.dandelion);
						WitchController.Instance.inStreak = -1;
				}
			}

			//calc time rate to hit
			float timeToHit = Time.time - m_LastHitTime;

			// Pickups under 0.5 s apart raise m_Rate by 1, slower ones lower it by growing
			// amounts, and gaps of 2 s or more reset it. For example, from 7, gaps of 0.3 s and
			// then 0.8 s give 8, then 3, which is clamped to 5.
			if (timeToHit < 0.5)
			{
				m_Rate++;
			}
			else if (timeToHit < 0.7f)
			{
				m_Rate -= 1.5f;
			}
            else if (timeToHit < 1f)
            {
                m_Rate -= 5;
            }
			else if (timeToHit < 2)
			{
				m_Rate -= 7.0f;
			}
			else
			{
				m_Rate = 5;
			}

			m_LastHitTime = Time.time;

			
            if (m_Rate < 5)
            {
                m_Rate = 5;
            }

            if (scaler)
            {
                scaler.SetValue(m_Rate);
            }

            ObstacleObject dandelion = coll.gameObject.GetComponent<ObstacleObject>();

            // The player's count grows before the picked object's ObstacleObject, if it has one,
            // is removed via Die.
            Playercontroller.AddDandelion();

            if (dandelion != null)
            {
                dandelion.Die();
            }
        }

        // The effect from either branch goes to the local origin of trans (the witch, or the
        // obstacle after a crash) and is destroyed after 2 s.
        if (effect != null)
        {
            effect.transform.parent = trans;
            effect.transform.localPosition = Vector3.zero;
            GameObject.Destroy(effect, 2f);
        }
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        // Only objects tagged "Hill" end the hill state; other exits are ignored.
        if (coll.gameObject.tag == "Hill")
        {
            Playercontroller.LeaveHill();
        }
    }

    void LoopingEvent()
    {
        Playercontroller.LoopingEnd();
    }
}
