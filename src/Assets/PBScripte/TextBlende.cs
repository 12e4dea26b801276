/*
 * A single text element rendered by two TextMesh children, a black one and a white one, of which
 * only one is active. The first Init overload lays the word out after a previous element, wrapping
 * lines at lineLength, and the word then never fades out. The second overload places the word at a
 * fixed position with a font size and a lifetime. In both cases the word starts fully transparent.
 * Update fades the alpha up to 0.6 over m_blendeSpeed seconds, and once the lifetime has passed it
 * fades the alpha back down to 0.
 */
using UnityEngine;

public class TextBlende : MonoBehaviour
{
    [SerializeField]
    public TextMesh m_TextMeshBlack;
    [SerializeField]
    public TextMesh m_TextMeshWhite;

    //the time when the word should show up
    private float m_startTime;

    //true when blending out is in progress
    private bool m_blendOut = false;

    //the speed the text shows up or gets blended out
    private float m_blendeSpeed = 2.5f;

    //the time the text should live
    private float m_lifeTime = float.PositiveInfinity;

    /// <summary>
    /// Update the renderd text
    /// </summary>
    /// <param name="text"></param>
    public void SetText(string text)
    {
        m_TextMeshWhite.text = text;
        m_TextMeshBlack.text = text;
    }

    /// <summary>
    /// Get textMesh area for visulaisation
    /// </summary>
    /// <returns></returns>
    public Vector2 TextMeshArea()
    {
        // Rotation is cleared while measuring because renderer bounds are world-aligned, and a
        // rotated mesh would report a larger box. Both meshes then get back the black mesh's
        // original rotation.
        Quaternion rot = m_TextMeshBlack.gameObject.transform.rotation;
        m_TextMeshBlack.gameObject.transform.rotation = Quaternion.identity;
        m_TextMeshWhite.gameObject.transform.rotation = Quaternion.identity;

        Vector2 retVec = new Vector2(m_TextMeshBlack.GetComponent<Renderer>().bounds.size.x, m_TextMeshBlack.GetComponent<Renderer>().bounds.size.y);
        m_TextMeshBlack.gameObject.transform.rotation = rot;
        m_TextMeshWhite.gameObject.transform.rotation = rot;
        return retVec;
    }

    public void Init(TextBlende befor, string text, float lineLength, bool white)
    {
        float newPosX = 0;
        float newPosY = 0;
        Vector2 befortextmeshArea = new Vector2(0, 0);
        if (befor != null)
        {
            befortextmeshArea = befor.TextMeshArea();
            // The next word starts after the previous word's width plus one average character
            // width as a gap. For example, x=1, width 2 and 4 characters give 1+2+0.5=3.5. Max(1,
            // …) keeps an empty previous text, such as a blanked ";", from dividing by zero.
            newPosX = befor.transform.localPosition.x + befortextmeshArea.x + befortextmeshArea.x / Mathf.Max(1, befor.m_TextMeshBlack.text.Length);
            newPosY = befor.transform.localPosition.y;
        }

        // The text is set first so that TextMeshArea measures this word for the wrap check; it is
        // set again below after a ";" has been blanked.
        SetText(text);
        // A ";" token, or a word that would pass lineLength, goes to x=0 one line lower. The step
        // is 1.25 times the previous word's height, so with no previous word the step is 0.
        if (newPosX + TextMeshArea().x > lineLength || text == ";")
        {
            newPosX = 0;
            newPosY -= befortextmeshArea.y * 1.25f;
        }

        if (text == ";")
        {
            text = string.Empty;
        }

        SetText(text);
        transform.localPosition = new Vector3(newPosX, newPosY, transform.localPosition.z);
        m_startTime = Time.time;
        SetToColor(white);
        // The word starts invisible; Update fades it in, measured from m_startTime.
        m_TextMeshBlack.color = new Color(m_TextMeshBlack.color.r, m_TextMeshBlack.color.g, m_TextMeshBlack.color.b, 0);
        m_TextMeshWhite.color = new Color(m_TextMeshWhite.color.r, m_TextMeshWhite.color.g, m_TextMeshWhite.color.b, 0);
    }

    public void Init(Vector3 position, string text, float lifeTime, int size, bool white)
    {
        SetText(text);
        transform.localPosition = position;
        m_startTime = Time.time;
        // The lifetime is stored as an absolute end time, not a duration.
        m_lifeTime = Time.time + lifeTime;
        SetToColor(white);
        m_TextMeshBlack.fontSize = size;
        m_TextMeshBlack.color = new Color(m_TextMeshBlack.color.r, m_TextMeshBlack.color.g, m_TextMeshBlack.color.b,0);
        m_TextMeshWhite.fontSize = size;
        m_TextMeshWhite.color = new Color(m_TextMeshWhite.color.r, m_TextMeshWhite.color.g, m_TextMeshWhite.color.b, 0);
    }

    /// <summary>
    /// Exactly one mesh is active, chosen by white, but both meshes always receive the same text,
    /// size and alpha.
    /// </summary>
    private void SetToColor(bool white)
    {
        if (white)
        {
            m_TextMeshBlack.gameObject.SetActive(false);
            m_TextMeshWhite.gameObject.SetActive(true);
        }
        else
        {
            m_TextMeshBlack.gameObject.SetActive(true);
            m_TextMeshWhite.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Fade-in: alpha = 0.6 × elapsed / m_blendeSpeed. For example, 1 s into a 2.5 s blend
        // gives 0.24. After the window ends, the last value set in this branch stays in place.
        if (Time.time < m_startTime + m_blendeSpeed && !m_blendOut)
        {
            m_TextMeshBlack.color = new Color(m_TextMeshBlack.color.r, m_TextMeshBlack.color.g, m_TextMeshBlack.color.b,.6f*((Time.time-m_startTime)/m_blendeSpeed));
            m_TextMeshWhite.color = new Color(m_TextMeshWhite.color.r, m_TextMeshWhite.color.g, m_TextMeshWhite.color.b, .6f*((Time.time-m_startTime)/m_blendeSpeed));
        }

        // After m_lifeTime, m_startTime is reused as the start of the fade-out and m_blendOut
        // stops the fade-in. Alpha then falls linearly from 0.6 and reaches 0 after m_blendeSpeed
        // seconds.
        if (m_lifeTime < Time.time)
        {
            if (!m_blendOut)
            {
                m_blendOut = true;
                m_startTime = Time.time;
            }
            m_TextMeshWhite.color = new Color(m_TextMeshWhite.color.r, m_TextMeshWhite.color.g, m_TextMeshWhite.color.b, .6f*(1-((Time.time - m_startTime) / m_blendeSpeed)));
            m_TextMeshBlack.color = new Color(m_TextMeshBlack.color.r, m_TextMeshBlack.color.g, m_TextMeshBlack.color.b,.6f* (1-((Time.time - m_startTime) / m_blendeSpeed)));
        }
    }
}
