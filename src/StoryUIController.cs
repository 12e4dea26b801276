using UnityEngine;

public class StoryUIController : MonoBehaviour
{
    [SerializeField]
    private GameObject m_storyButtons;
    [SerializeField]
    private GameObject m_pausePanel;

    public bool m_pauseMode = false;
    public bool Skipping = false;

    private bool m_flyerPaused = false;
    private bool m_flyerPauseBefore = false;

    private static StoryUIController _instance;
    public static StoryUIController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// A second instance logs an error and then replaces the first. The pause panel starts hidden.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            Debugging.Error("StoryUIController is a singleton");
        }
        _instance = this;
        m_pausePanel.SetActive(false);
    }

    public void Show()
    {
        m_storyButtons.SetActive(true);
    }

    public void Hide()
    {
        m_storyButtons.SetActive(false);
        if (m_pauseMode)
        {
            // the pause panel closes: do not leave the story paused without it
            EndPause();
        }
        m_pausePanel.SetActive(false);
    }

    public void PausePressed()
    {
        if (m_pauseMode)
        {
            return;
        }
        m_pauseMode = true;
        Root.Instance.isPaused = true;
        // Gameplay is paused only while the flyer runs. Its prior m_Pause is kept so that resuming
        // restores it instead of forcing false.
        m_flyerPaused = Flyer.Instance && Flyer.Instance.FlyerRunning && GamePlayMain.Instance;
        if (m_flyerPaused)
        {
            m_flyerPauseBefore = GamePlayMain.Instance.m_Pause;
            GamePlayMain.Instance.m_Pause = true;
        }
        PauseAudio.PauseAll(true);
        m_pausePanel.SetActive(true);
        m_storyButtons.SetActive(false);
        Debugging.Info("Story paused");
    }

    public void ResumePressed()
    {
        // Ignored unless paused, so a repeated press cannot restore a stale m_Pause.
        if (!m_pauseMode)
        {
            return;
        }
        EndPause();
        if (m_flyerPaused && GamePlayMain.Instance)
        {
            GamePlayMain.Instance.m_Pause = m_flyerPauseBefore;
        }
        m_flyerPaused = false;
        PauseAudio.PauseAll(false);
        m_pausePanel.SetActive(false);
        m_storyButtons.SetActive(true);
        Debugging.Info("Story resumed");
    }

    public void HomePressed()
    {
        EndPause();
        m_pausePanel.SetActive(false);
        Root.Instance.m_GameRunning = false;
        Root.Instance.LoadStartMenu();
    }

    public void SkipPressed()
    {
        // Nothing here resets Skipping, so every later press is ignored.
        if (Skipping)
        {
            return;
        }
        Skipping = true;
        Root.Instance.Skip();
    }

    /// <summary>
    /// Clears only the pause flags. Panels, audio and the game pause are left to the callers.
    /// </summary>
    private void EndPause()
    {
        m_pauseMode = false;
        Root.Instance.isPaused = false;
    }
}
