using System.Collections.Generic;
using UnityEngine;

public class TutorialUIController : MonoBehaviour
{
    // one panel per Tutorial value, in the enum's order
    [SerializeField]
    private List<GameObject> m_panels;

    private GameObject m_current;
    private Queue<GameObject> m_waiting = new Queue<GameObject>();

    private static TutorialUIController _instance;
    public static TutorialUIController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// A second instance logs an error and then replaces the first.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            Debugging.Error("TutorialUIController is a singleton");
        }
        _instance = this;
    }

    /// <summary>
    /// The panel index is the Tutorial's int value, so m_panels must follow the enum order and
    /// cover every value.
    /// </summary>
    public void Show(Tutorial tutorial)
    {
        Debugging.Info("Show tutorial: " + tutorial);
        if (isShowing())
        {
            // one at a time: the next opens when the open one is continued
            m_waiting.Enqueue(m_panels[(int)tutorial]);
            return;
        }
        m_current = m_panels[(int)tutorial];
        m_current.SetActive(true);
    }

    /// <summary>
    /// A deactivated panel, or one under a deactivated parent, counts as not showing.
    /// </summary>
    public bool isShowing()
    {
        return m_current != null && m_current.activeInHierarchy;
    }

    public void ContinuePressed()
    {
        // Ignored while the story pause is open. The game resumes only after the last queued panel
        // is closed.
        if (StoryUIController.Instance != null && StoryUIController.Instance.m_pauseMode)
        {
            return;
        }
        m_current.SetActive(false);
        if (m_waiting.Count > 0)
        {
            m_current = m_waiting.Dequeue();
            m_current.SetActive(true);
            return;
        }
        GamePlayMain.Instance.StartFromPause();
    }
}
