/*
 * When a WitchCollider enters this trigger, the boost sound plays and WitchController.Boost
 * receives the configured vertical and horizontal factors and duration. Independently, a chain of
 * coroutines fades the looping AudioSource in once the object's x is below 10. It fades the source
 * out after x falls below -15. soundCo holds whichever stage is running so that OnDestroy can stop
 * it.
 */
using UnityEngine;
using System.Collections;

public class BoostTrigger : MonoBehaviour
{
    [Tooltip("The boost factor on the vertical axis")]
    [SerializeField]
    private float upwardsBoost;

	[Tooltip("The boost factor on the horizontal axis")]
	[SerializeField]
	private float forwardsBoost;

    private Coroutine soundCo;

    [Tooltip("The boost duration in seconds")]
    [SerializeField]
    private float boostDuration = 1.33f;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<WitchCollider>())
        {
            SoundManager.Instance.PlaySound(SoundManager.SoundType.boost);
            WitchController.Instance.Boost(upwardsBoost,forwardsBoost, boostDuration);
        }
    }

    private void Start()
    {
        soundCo = StartCoroutine(SoundTrigger());
    }

    private void OnDestroy()
    {
        if (soundCo != null)
        {
            StopCoroutine(soundCo);
        }
    }

    private IEnumerator SoundTrigger()
    {
        while (true)
        {
            if (transform.position.x < 10f)
            {
                AudioSource source = GetComponent<AudioSource>();
                source.loop = true;
                source.Play();
                // Volume rises by 2 per second, so a fade from 0 takes about half a second. The
                // volume is set to exactly 1 afterwards because the last step can overshoot.
                while (source.volume < 1.0f)
                {
                    source.volume += Time.deltaTime * 2;
                    yield return new WaitForEndOfFrame();
                }
                source.volume = 1f;
                break;
            }
            yield return null;
        }

        // The fade-out stage starts only after the fade-in finishes and replaces soundCo, so
        // OnDestroy stops the current stage.
        soundCo = StartCoroutine(StopSound());
    }

    private IEnumerator StopSound()
    {
        while (true)
        {
            if (transform.position.x < -15f)
            {
                AudioSource source = GetComponent<AudioSource>();
                while (source.volume > 0f)
                {
                    source.volume -= Time.deltaTime * 2;
                    yield return new WaitForEndOfFrame();
                }
                source.volume = 0f;
                break;
            }
            yield return null;
        }

        soundCo = null;
    }
}
