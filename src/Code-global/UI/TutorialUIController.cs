using System.Collections.Generic;
using UnityEngine;

public class TutorialUIController : MonoBehaviour
{
    // one panel per Tutorial value, in the enum's order
    [SerializeField]
    private List<GameObject> m_panels;

    private GameObject m_current;

    private static TutorialUIController _instance;
    public static TutorialUIController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance != null)
        {
            Debugging.Error("TutorialUIController is a singleton");
        }
        _instance = this;
    }

    public void Show(Tutorial tutorial)
    {
        if (m_current != null)
        {
            m_current.SetActive(false);
        }
        m_current = m_panels[(int)tutorial];
        m_current.SetActive(true);
        Debugging.Info("Show tutorial: " + tutorial);
    }

    public bool isShowing()
    {
        return m_current != null && m_current.activeInHierarchy;
    }

    public void ContinuePressed()
    {
        if (StoryUIController.Instance != null && StoryUIController.Instance.m_pauseMode)
        {
            return;
        }
        if (m_current != null)
        {
            m_current.SetActive(false);
        }
        GamePlayMain.Instance.StartFromPause();
    }
}
