/*
 * Makes this object trail a hero with a short delay. Each SetNewY call pushes the hero's height
 * into a small buffer and places the object at the height passed two calls earlier, plus a slowly
 * drifting random offset and a small sine bob. Start must seed the buffer before SetNewY is
 * called.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{

    [SerializeField]
    private GameObject m_firstState;

    [SerializeField]
    private GameObject m_secState;

    public float m_HeroXOffset;

    float m_targetYOffset;
    float m_yOffset;

    float m_targetXOffset;
    float m_xOffset;

    float m_yBase;
    int m_counter;

    float m_plusY;
    float m_yBuffer;
    float m_yBuffer2;

    int m_maxCount = 120;
    float m_yRange = 0.7f;
    float m_xRange = 0.1f;

    public float SetNewY(float nextY, float heroX)
    {
        // Returned before the shift, so after three calls this is the nextY passed three calls
        // earlier.
        float retY = m_yBase;

        m_yBase = m_yBuffer2;
        m_yBuffer2 = m_yBuffer;
        m_yBuffer = nextY;
        m_counter++;

        // Picks new random target offsets once the counter passes 120.
        if (m_counter > m_maxCount)
        {
            m_counter = 0;
            m_targetYOffset = Random.Range(-m_yRange, m_yRange);
            m_targetXOffset = Random.Range(-m_xRange, m_xRange);
        }

        // A factor of a tenth of the frame time eases the offsets slowly toward their targets.
        m_yOffset = Mathf.Lerp(m_yOffset, m_targetYOffset, Time.deltaTime * 0.1f);
        m_xOffset = Mathf.Lerp(m_xOffset, m_targetXOffset, Time.deltaTime * 0.1f);

        transform.position = new Vector3(heroX + m_HeroXOffset + m_xOffset, m_yBase + m_yOffset + (0.15f * Mathf.Sin(m_plusY)), transform.position.z);

        m_plusY += 0.05f;


        return retY;
    }

    public bool SwitchState()
    {
        // Returns false without changing anything once the first state is inactive.
        if (m_firstState.activeInHierarchy)
        {
            m_firstState.SetActive(false);
            m_secState.SetActive(true);

            return true;
        }

        return false;
    }

    public bool IsFirstState()
    {
        return m_firstState.activeInHierarchy;
    }

    // Use this for initialization
    void Start()
    {
        m_counter = Random.Range(0, m_maxCount);

        m_targetYOffset = Random.Range(-m_yRange, m_yRange);
        m_targetXOffset = Random.Range(-m_xRange, m_xRange);
        m_yBase = transform.position.y;

        // Seeds the buffer with slightly lower heights so the first frames ease upward.
        m_yBuffer = transform.position.y - 0.2f;
        m_yBuffer2 = transform.position.y - 0.1f;

    }


    // Update is called once per frame
    void Update()
    {
        // Divides by the parent's scale so this object keeps its own visual size.
        if (WitchController.Instance.scaling)
            transform.localScale = new Vector3(1.0f / transform.parent.localScale.x, 1.0f / transform.parent.localScale.y, 1f);
    }
}
