using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Show Text element by element with pre property
/// </summary>
public class ShowTextByWord : MonoBehaviour {

    //the text to show
    [SerializeField]
    private List<string> m_Text;

    //the position where they should stand
    [SerializeField]
    private List<Vector3> m_Positions;

    //the time how long they should stand
    [SerializeField]
    private List<float> m_Time;

    //the size they should have
    [SerializeField]
    private List<int> m_Size;

    //the prefab the writer object for each word
    [SerializeField]
    private TextBlende m_prefabTextBlende;

    //wait this time before start
    [SerializeField]
    private float m_DelayToStart = 0;

    [SerializeField]
    private float m_TextLifeTime = 1;

    [SerializeField]
    private bool m_ColorWhite = false;

    //the next point for each writer object
    private float m_timerForNextWord;

    //the time the start
    private float m_StartTime;

    //the elements still to show
    private Queue<TextElemet> m_words = new Queue<TextElemet>();

    //the text objects
    private List<TextBlende> m_textBlendes = new List<TextBlende>();

    /// <summary>
    /// reset the timer
    /// </summary>
    public void ResetTimer()
    {
        // Restarts the schedule from now, without m_DelayToStart, so words already shown are not
        // replayed and the rest keep their offsets.
        m_StartTime = Time.time;
        if (m_words.Count > 0)
        {
            m_timerForNextWord = m_StartTime + m_words.Peek().Time;
        }
        else
        {
            m_timerForNextWord = float.PositiveInfinity;
        }
    }

	// Use this for initialization
	void Start () {
        m_timerForNextWord = Time.time + m_DelayToStart;

        // All four lists must have the same length; on any mismatch nothing is queued and no word
        // is ever shown.
        if (m_Text.Count != m_Positions.Count)
        {
            Debugging.Error("ShowTextByWord Text.Count != Position.Count");
        }
        else if (m_Text.Count != m_Time.Count)
        {
            Debugging.Error("ShowTextByWords Text.Count != Time.Count");
        }
        else if (m_Text.Count != m_Size.Count)
        {
            Debugging.Error("ShowTextByWords Text.Count != Size.Count");
        }
        else
        {
            for (int i = 0; i < m_Text.Count; ++i)
            {
                TextElemet obj = new TextElemet();
                obj.Text = m_Text[i];
                obj.Position = m_Positions[i];
                obj.Time = m_Time[i];
                obj.Size = m_Size[i];
                m_words.Enqueue(obj);
            }
        }

        // Word times are offsets from m_StartTime, not gaps between words. Example: delay 2 and
        // Time 1.5 show that word 3.5 s after Start.
        m_StartTime = Time.time + m_DelayToStart;
        if (m_words.Count > 0)
        {
            m_timerForNextWord = m_StartTime + m_words.Peek().Time;
        }
        else
        {
            m_timerForNextWord = float.PositiveInfinity;
        }

        if (Root.Instance != null)
        {
            // Removing before adding keeps a single subscription if Start runs again on the same
            // object.
            Root.Instance.StartCallback -= ResetTimer;
            Root.Instance.StartCallback += ResetTimer;
        }
	}

    void OnDestroy()
    {
        if (Root.Instance != null)
        {
            Root.Instance.StartCallback -= ResetTimer;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_words.Count > 0)
        {
            // At most one word is spawned per frame, so several words due at once appear on
            // consecutive frames.
            if (Time.time > m_timerForNextWord)
            {
                TextElemet element = m_words.Dequeue();

                // Entries are taken in list order, so a later entry with a smaller Time becomes
                // due on the very next check.
                if (m_words.Count > 0)
                {
                    m_timerForNextWord = m_StartTime + m_words.Peek().Time;
                }
                else
                {
                    m_timerForNextWord = float.PositiveInfinity;
                }

                TextBlende obj = Instantiate(m_prefabTextBlende);
                obj.transform.parent = transform;
                obj.Init(element.Position, element.Text, m_TextLifeTime, element.Size, m_ColorWhite);
                m_textBlendes.Add(obj);
            }
        }

	}
}
