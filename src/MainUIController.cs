/*
 * Runs the start menu. It switches between the main, parents and languages panels, marks the
 * chosen language, and starts the story, ebook or endless mode through Root after spawning a start
 * effect. Awake registers the static instance and additively loads StoryUI, plus BlowballsCurtain
 * when no curtain controller is registered yet; the start coroutines wait for Root.Instance before
 * using it. SetStateUI reads PusteblumePrefs for story completion, language and last scene. A
 * reset dialog wipes PlayerPrefs and reloads preferences, and the first visit after the story is
 * completed plays a one-time endless-mode announcement.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainUIController : MonoBehaviour
{

    [SerializeField]
    private Image m_StartGameNormal;
    [SerializeField]
    private Image m_StartFlyerNormal;
    [SerializeField]
    private Button m_StartFlyerButton;
    [SerializeField]
    private Image m_StartEbookNormal;
    [SerializeField]
    private Button m_StartEbookButton;
    [SerializeField]
    private GameObject m_StartEffect;
    [SerializeField]
    private GameObject m_PosStartGame;
    [SerializeField]
    private GameObject m_PosStartFlyer;
    [SerializeField]
    private GameObject m_PosStartEbook;
    [SerializeField]
    private GameObject m_MainMenu;
    [SerializeField]
    private GameObject m_ParentsMenu;
    [SerializeField]
    private GameObject m_LanguagesMenu;
    [SerializeField]
    internal GameObject m_ResetDialog;
    [SerializeField]
    private Image m_germanEnable;
    [SerializeField]
    private Image m_germanDisable;
    [SerializeField]
    private Image m_englishEnable;
    [SerializeField]
    private Image m_englishDisable;
    [SerializeField]
    private Image m_frenchEnable;
    [SerializeField]
    private Image m_frenchDisable;
    [SerializeField]
    private AudioSource m_endlessSound;

    private static MainUIController _instance;
    public static MainUIController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Enable images stay on for every language, and only the chosen language's disable image is
    /// hidden. German and French are matched explicitly; any other value, including English, marks
    /// English. Unassigned images are skipped.
    /// </summary>
    public void SetLanguageActive(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.German:
                {
                    if (m_germanEnable) m_germanEnable.enabled = true;
                    if (m_germanDisable) m_germanDisable.enabled = false;

                    if (m_englishEnable) m_englishEnable.enabled = true;
                    if (m_englishDisable) m_englishDisable.enabled = true;

                    if (m_frenchEnable) m_frenchEnable.enabled = true;
                    if (m_frenchDisable) m_frenchDisable.enabled = true;
                    break;
                }
            case SystemLanguage.French:
                {
                    if (m_germanEnable) m_germanEnable.enabled = true;
                    if (m_germanDisable) m_germanDisable.enabled = true;

                    if (m_englishEnable) m_englishEnable.enabled = true;
                    if (m_englishDisable) m_englishDisable.enabled = true;

                    if (m_frenchEnable) m_frenchEnable.enabled = true;
                    if (m_frenchDisable) m_frenchDisable.enabled = false;
                    break;
                }
            default:
                {
                    if (m_germanEnable) m_germanEnable.enabled = true;
                    if (m_germanDisable) m_germanDisable.enabled = true;

                    if (m_englishEnable) m_englishEnable.enabled = true;
                    if (m_englishDisable) m_englishDisable.enabled = false;

                    if (m_frenchEnable) m_frenchEnable.enabled = true;
                    if (m_frenchDisable) m_frenchDisable.enabled = true;
                    break;
                }
        }
    }

    /// <summary>
    /// Waits 4 seconds, plays the endless sound, then spawns the start effect at the flyer button
    /// seven times, 0.5 seconds apart, so the spawns span three seconds.
    /// </summary>
    private IEnumerator ShowEndlessFlyer()
    {
        yield return new WaitForSeconds(4.0f);

        m_endlessSound.Play();

        for (int i = 0; i < 7; i++)
        {
            // z is zeroed so the effect spawns on the z = 0 plane whatever the UI element's depth.
            Vector3 pos = m_StartFlyerNormal.transform.position;
            pos.z = 0.0f;
            StartEffect(pos);
            yield return new WaitForSeconds(0.5f);
        }
    }


    /// <summary>
    /// Flyer and ebook buttons are locked and unlocked together; SetStateUI passes story completion
    /// as the flag.
    /// </summary>
    public void SetEndlessFlyerActive(bool active)
    {
        if (active)
        {
            if (m_StartFlyerButton) m_StartFlyerButton.interactable = true;
            if (m_StartEbookButton) m_StartEbookButton.interactable = true;
        }
        else
        {
            if (m_StartFlyerButton) m_StartFlyerButton.interactable = false;
            if (m_StartEbookButton) m_StartEbookButton.interactable = false;
        }
    }

    public void StartButtonPressed()
    {
        Vector3 pos = m_StartGameNormal.transform.position;
        pos.z = 0.0f;
        StartEffect(pos);
        StartCoroutine(StartGame());
    }
    
    private IEnumerator StartGame()
    {
        // The 0.25 second delay lets the effect appear first, and the loop then waits until Root
        // has registered its instance.
        yield return new WaitForSeconds(0.25f);
        while (Root.Instance == null)
        {
            yield return null;
        }
        Root.Instance.StartStory(false);
        Root.Instance.m_StartButtonPressed = true;
    }

    public void StartEndlessFlyerPressed()
    {
        // Any StartMenuAudio found is muted slowly; if there is none, the flyer still starts.
        StartMenuAudio musicPlayer = GameObject.FindObjectOfType<StartMenuAudio>();
        if(musicPlayer)
        {
            musicPlayer.SlowMute();
        }
        Vector3 pos = m_StartFlyerNormal.transform.position;
        pos.z = 0.0f;
        StartEffect(pos);
        StartCoroutine(StartFlyer());
    }
    
    private IEnumerator StartFlyer()
    {
        yield return new WaitForSeconds(0.25f);
        while (Root.Instance == null)
        {
            yield return null;
        }
        // Unlike the story and ebook paths, the pressed flag is set here before the mode is
        // started.
        Root.Instance.m_StartButtonPressed = true;
        Root.Instance.StartEndlessFlyer();
    }

    public void StartEbookPressed()
    {
        Vector3 pos = m_StartEbookNormal.transform.position;
        pos.z = 0.0f;
        StartEffect(pos);
        StartCoroutine(StartEbook());
    }

    private IEnumerator StartEbook()
    {
        yield return new WaitForSeconds(0.25f);
        while (Root.Instance == null)
        {
            yield return null;
        }
        Root.Instance.StartStory(true);
        Root.Instance.m_StartButtonPressed = true;
    }

    private void StartEffect(Vector3 pos)
    {
        Instantiate(m_StartEffect, pos, Quaternion.identity);
    }

    /// <summary>
    /// Non-numeric text leaves m_StartNode unchanged; "7" sets it to 7.
    /// </summary>
    public void StartAt(string value)
    {
        int result = 1;
        if (int.TryParse(value, out result))
        {
            Root.Instance.m_StartNode = result;
        }
    }

    public void BackToMain()
    {
        // Saved state is reapplied before the main panel is shown, so choices made in the other
        // panels are reflected.
        SetStateUI();
        if (m_MainMenu)
        {
            m_MainMenu.SetActive(true);
        }
        if (m_ParentsMenu)
        {
            m_ParentsMenu.SetActive(false);
        }
        if (m_LanguagesMenu)
        {
            m_LanguagesMenu.SetActive(false);
        }
    }

    public void GotoLanguages()
    {
        if (m_MainMenu)
        {
            m_MainMenu.SetActive(false);
        }
        if (m_ParentsMenu)
        {
            m_ParentsMenu.SetActive(false);
        }
        if (m_LanguagesMenu)
        {
            m_LanguagesMenu.SetActive(true);
        }
    }

    public void GotoParents()
    {
        if (m_MainMenu)
        {
            m_MainMenu.SetActive(false);
        }
        if (m_ParentsMenu)
        {
            m_ParentsMenu.SetActive(true);
        }
        if (m_LanguagesMenu)
        {
            m_LanguagesMenu.SetActive(false);
        }
    }

    public void GermanPressed()
    {
        PusteblumePrefs.Instance.SetLanguage(SystemLanguage.German);
        SetLanguageActive(SystemLanguage.German);
    }

    public void EnglishPressed()
    {
        PusteblumePrefs.Instance.SetLanguage(SystemLanguage.English);
        SetLanguageActive(SystemLanguage.English);
    }

    public void FrenchPressed()
    {
        PusteblumePrefs.Instance.SetLanguage(SystemLanguage.French);
        SetLanguageActive(SystemLanguage.French);
    }

    public void PressedReset()
    {
        // Root.menuOpened stops the dialog from opening while another menu is open; PressedResetNo
        // clears it again.
        if (!Root.Instance.menuOpened)
        {
            Root.Instance.menuOpened = true;
            m_ResetDialog.SetActive(true);
        }
    }

    public void PressedResetNo()
    {
        BackToMain();
        m_ResetDialog.SetActive(false);
        if (Root.Instance.menuOpened)
        {
            Root.Instance.menuOpened = false;
        }
    }

    public void PressedResetYes()
    {
        // Deletes every PlayerPrefs key, including the announcement flag, so the announcement can
        // play again. Story completion and last scene are then reset through PusteblumePrefs, its
        // values are reloaded and saved, the menu is refreshed, and the dialog closes through
        // PressedResetNo.
        PlayerPrefs.DeleteAll();
        PusteblumePrefs.Instance.SetStoryCompleted(false);
        PusteblumePrefs.Instance.ResetLastScene();
        PusteblumePrefs.Instance.LoadPlayerPrefs();
        PlayerPrefs.Save();
        SetStateUI();
        PressedResetNo();
    }

    private void CheckEnblessFlyerFirstTime()
    {
        // The flag is an int under an encrypted key; a missing key reads as 0, which means the
        // announcement has not played yet.
        bool endlessFirstTime = PlayerPrefs.GetInt(Encryption.EncryptString("EndlessFirstTime", PusteblumePrefs.Instance.pass), 0) == 0;
        if (endlessFirstTime && PusteblumePrefs.Instance.GetStoryCompleted())
        {
            StartCoroutine(ShowEndlessFlyer());
            // Set right after the coroutine starts, so the announcement plays once until the keys
            // are deleted.
            PlayerPrefs.SetInt(Encryption.EncryptString("EndlessFirstTime", PusteblumePrefs.Instance.pass), 1);
        }
    }
    
    void Start()
    {
        Debugging.Info("MainUIController.Start");
        // BackToMain already calls SetStateUI, so the state is applied twice before the
        // announcement check.
        BackToMain();
        SetStateUI();
        CheckEnblessFlyerFirstTime();
    }

    public void SetStateUI()
    {
        SetEndlessFlyerActive(PusteblumePrefs.Instance.GetStoryCompleted());
        SetLanguageActive(PusteblumePrefs.Instance.GetLanguage());
        // The last scene number is turned into text and parsed back into the start node by
        // StartAt.
        StartAt(PusteblumePrefs.Instance.GetLastScene() + "");
    }

    public void Awake()
    {
        // A second instance logs an error and then takes over Instance.
        if (_instance)
        {
            Debugging.Error("MainUIContoller has already an instance");
        }
        _instance = this;

        // StoryUI is loaded on every Awake, while BlowballsCurtain is loaded only when its
        // controller is not already registered.
        SceneManager.LoadScene("StoryUI", LoadSceneMode.Additive);
        if (BlowballCurtainController.Instance == null)
        {
            SceneManager.LoadScene("BlowballsCurtain", LoadSceneMode.Additive);
        }
    }
}
