/*
 * Runs the end-of-run screen of the endless mode. GameOverCoroutine fades a transition image in
 * and holds it, reports the score, then builds the highscore table with the new score inserted at
 * its rank and cross-fades the table in. If the score ranks, the coroutine waits until SaveName
 * sets okPressed and then stores the entered name. SaveName also unlocks the back, replay and
 * global buttons and scrolling, after which OnBackPress or OnRestartPress run FadeOut, one at a
 * time, guarded by the FadeOutCoroutine handle. Show, ShowHighscore, Finish and FinishHighscore
 * form a separate callback path that only toggles two panels.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{
    /// <summary>
    /// m_GameOver is turned on by Show, m_Highscore by ShowHighscore, and Hide turns both off.
    /// </summary>
    [SerializeField]
    private GameObject m_GameOver;
    [SerializeField]
    private GameObject m_Highscore;

    /// <summary>
    /// FinishHighscore passes this field's text to the highscore callback; if the field is
    /// unassigned, the callback is skipped.
    /// </summary>
    [SerializeField]
    private InputField m_HighscoreName;
    
    [Header("New Highscore")]
    [SerializeField]
    private Image transitionImage;
    [SerializeField]
    private Image highscoreBG;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Slider vertSlider;
    /// <summary>
    /// names and scores are parallel rows of the visible table, where index i shows rank i + 1.
    /// GameOverCoroutine fills scores.Length rows, so names and the stored highscore arrays each
    /// need at least that many entries.
    /// </summary>
    [SerializeField]
    private InputField[] names;
    [SerializeField]
    private Text[] scores;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button replayButton;
    [SerializeField]
    private Button globalButton;
    /// <summary>
    /// Both are shown only while a ranked name is being entered; the mask is placed over the row
    /// being edited.
    /// </summary>
    [SerializeField]
    private Image darkener;
    [SerializeField]
    private Image darkenerMask;
    [SerializeField]
    private Text flightIsOver;
    [SerializeField]
    private Text yourName;
    [SerializeField]
    private Text yourScore;

    /// <summary>
    /// Its alpha ends the FadeOut loop, and every Text below it fades along with it.
    /// </summary>
    [Header("ToFadeObjects")]
    [SerializeField]
    private Image scoreListBg;
    
    /// <summary>
    /// Non-null while FadeOut runs; a new fade starts only when this is null, and FadeOut clears it
    /// as its last step.
    /// </summary>
    private Coroutine FadeOutCoroutine;

    /// <summary>
    /// Set by SaveName; the ranked branch of GameOverCoroutine waits on it, and the coroutine
    /// resets it on exit so the next game over waits again.
    /// </summary>
    private bool okPressed = false;
    /// <summary>
    /// Table index of the current score as returned by WillScoreComeInHighScore; -1 means the score
    /// has no place, and SaveName(true) indexes names with it.
    /// </summary>
    private int position = -1;

    /// <summary>
    /// Set in Awake; a second instance logs an error and then replaces the first.
    /// </summary>
    private static GameOverUI _instance = null;
    public static GameOverUI Instance
    {
        get { return _instance; }
    }

    private GameOverCallback m_gameOverCallback = null;
    private HighscoreCallback m_highscoreCallback = null;

    private void Awake()
    {
        if (_instance != null)
        {
            Debugging.Error("GameOverUI is singelton");
        }
        _instance = this;

        if (okButton == null || backButton == null || replayButton == null || yourName == null || yourScore == null || globalButton == null)
        {
            Debugging.Error("An Object in GameOverUI has not been set in the Inspector");
        }

        // With global highscores disabled, the button is hidden entirely; GameOverCoroutine and
        // SaveName only toggle its interactable flag.
        if (globalButton && !PusteblumePrefs.Instance.GlobalHSEnabled)
        {
            globalButton.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Mirrors the scroll position onto the slider every frame, while OnSliderChange does the
        // reverse, so the two stay in step whichever one the user moves.
        if (scrollRect.gameObject.activeInHierarchy && vertSlider.gameObject.activeInHierarchy)
        {
            vertSlider.value = scrollRect.verticalNormalizedPosition;
        }
    }

    public void OnSliderChange()
    {
        scrollRect.verticalNormalizedPosition = vertSlider.value;
    }

    public IEnumerator GameOverCoroutine()
    {
        GamePlayMain.Instance.EndFlyerMusic();
        // Raycasts are first enabled on every name field, and the loop further down turns them off
        // again on every row except the ranked one.
        foreach (InputField i in names)
        {
            ToggleRaycast(i, true);
        }

        flightIsOver.text = Localisator.Localize("Dein Flug ist\nvorbei.", "Ton vol est\nterminé.", "Your flight is\nover.");
        if (backButton != null)
        {
            backButton.interactable = false;
        }
        if (replayButton != null)
        {
            replayButton.interactable = false;
        }
        if (okButton != null)
        {
            okButton.interactable = false;
        }
        if (globalButton != null)
        {
            globalButton.interactable = false;
        }
        // The list is made visible but locked; scrolling and the slider stay disabled until
        // SaveName runs.
        scrollRect.gameObject.SetActive(true);
        scrollRect.vertical = false;
        vertSlider.gameObject.SetActive(true);
        vertSlider.interactable = false;

        transitionImage.gameObject.SetActive(true);
        Color transCol = transitionImage.color;
        transCol.a = 0;
        transitionImage.color = transCol;
        // Alpha rises by twice deltaTime per frame, so the fade takes about half a second: at 60
        // fps each frame adds about 0.033, giving roughly 30 frames. The clamp makes the last step
        // land exactly on 1.
        while (transCol.a < 1)
        {
            transCol.a += Time.deltaTime * 2;
            if (transCol.a > 1)
            {
                transCol.a = 1;
            }
            transitionImage.color = transCol;
            yield return new WaitForEndOfFrame();
        }
        float startTime = Time.time;
        // Holds the fully covered screen for up to 3.8 seconds; a held mouse button or any touch
        // ends the hold early.
        while (Time.time < startTime + 3.8f && !Input.GetMouseButton(0) && Input.touchCount <= 0)
        {
            yield return new WaitForEndOfFrame();
        }

        int score = Counter.Instance.GetPoints();

        // The score is reported to the platform leaderboard only when global highscores are
        // enabled and the local user is authenticated; the callback ignores the result.
        if (PusteblumePrefs.Instance.GlobalHSEnabled && Social.localUser.authenticated)
        {
            Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER", success =>
            {
            });
        }

        position = PusteblumePrefs.Instance.WillScoreComeInHighScore(score);

        // The ok button is moved to the height of the ranked row. Ranks past index 4 use row 4's
        // height, and the list is later scrolled until the ranked row reaches the button.
        if (position >= 0 && okButton != null)
        {
            okButton.transform.position = new Vector3(okButton.transform.position.x, names[(position > 4 ? 4 : position)].transform.position.y);
        }
        else if (okButton != null)
        {
            okButton.gameObject.SetActive(false);
        }

        // Only the ranked row stays editable; when position is -1, every row is locked.
        for (int i = 0; i < names.Length; i++)
        {
            if (i != position)
            {
                names[i].interactable = false;
                ToggleRaycast(names[i], false);
            }
        }

        string[] highnames = PusteblumePrefs.Instance.GetHighScoreNames();
        int[] highscores = PusteblumePrefs.Instance.GetHighScores();

        // filledIn records that the new score has taken a slot. From then on, each row shows the
        // stored entry one place above it, so the last stored entry drops off the table. Example
        // with five rows and position 2: rows 0 and 1 show stored entries 0 and 1, row 2 shows the
        // new score, and rows 3 and 4 show stored entries 2 and 3.
        bool filledIn = false;
        for (int i = 0; i < scores.Length; i++)
        {
            if (i == position)
            {
                // The ranked row is prefilled with the last name entered, read from PlayerPrefs
                // under an encrypted key; the same key is written once a name is confirmed.
                string key = Encryption.EncryptString("HsLastInputName", PusteblumePrefs.Instance.pass);
                if (PlayerPrefs.HasKey(key))
                {
                    names[i].text = PlayerPrefs.GetString(key);
                }
                scores[i].text = score + "";
                filledIn = true;
            }
            else
            {
                if (!filledIn)
                {
                    // A blank stored name is shown as a localized rank label with the 1-based row
                    // number; for example, row index 2 reads as rank 3.
                    if (string.IsNullOrEmpty(highnames[i].Trim()))
                    {
                        names[i].text = Localisator.Localize("Platz ", "Rang ", "Rank ") + (i + 1);
                    }
                    else
                    {
                        names[i].text = highnames[i];
                    }
                    scores[i].text = highscores[i] + "";
                }
                else
                {
                    if (string.IsNullOrEmpty(highnames[i - 1].Trim()))
                    {
                        names[i].text = Localisator.Localize("Platz ", "Rang ", "Rank ") + (i + 1);
                    }
                    else
                    {
                        names[i].text = highnames[i - 1];
                    }
                    scores[i].text = highscores[i - 1] + "";
                }
            }
        }
        highscoreBG.gameObject.SetActive(true);
        Color scoreCol = highscoreBG.color;
        scoreCol.a = 0;
        highscoreBG.color = scoreCol;
        // Cross-fade: the transition image loses alpha at the same rate the background gains it.
        // Because the two start at 1 and 0 and both are clamped, they reach 0 and 1 on the same
        // frame, which ends the loop.
        while (highscoreBG.color.a < 1)
        {
            transCol.a -= Time.deltaTime * 2;
            if (transCol.a < 0)
            {
                transCol.a = 0;
            }
            transitionImage.color = transCol;
            scoreCol.a += Time.deltaTime * 2;
            if (scoreCol.a > 1)
            {
                scoreCol.a = 1;
            }
            highscoreBG.color = scoreCol;
            yield return new WaitForEndOfFrame();
        }
        transitionImage.gameObject.SetActive(false);
        // Without a place, the player's score is shown on its own, and the list scrolls to the
        // bottom at a quarter of deltaTime per frame, about four seconds from the top.
        // SaveName(false) then unlocks the buttons without touching any name.
        if (position == -1)
        {
            if (yourName != null)
            {
                yourName.gameObject.SetActive(true);
            }
            if (yourScore != null)
            {
                yourScore.gameObject.SetActive(true);
            }
            if (yourName != null)
            {
                yourName.text = Localisator.Localize("Deine Punktzahl:", "Ton score:", "Your score:");
            }
            if (yourScore != null)
            {
                yourScore.text = score + "";
            }
            while (scrollRect.verticalNormalizedPosition > 0)
            {
                scrollRect.verticalNormalizedPosition -= Time.deltaTime / 4;
                yield return null;
            }
            scrollRect.verticalNormalizedPosition = 0;
            SaveName(false);
        }
        else
        {
            if (yourName != null)
            {
                yourName.gameObject.SetActive(false);
            }
            if (yourScore != null)
            {
                yourScore.gameObject.SetActive(false);
            }
            int pos = (position > 4 ? 4 : position);
            // The mask is centred on the ranked row, or on row 4 for lower ranks, and sized to 85
            // percent of the list width and 60 percent of that row's height.
            darkenerMask.transform.position = new Vector3(scoreListBg.transform.position.x, names[pos].transform.position.y, 0);
            darkenerMask.GetComponent<RectTransform>().sizeDelta = new Vector2(scoreListBg.GetComponent<RectTransform>().rect.width * .85f, names[pos].GetComponent<RectTransform>().rect.height * 0.6f);
            // For ranks past row 4, the list scrolls down until the ranked row's y reaches the ok
            // button, which was placed at row 4's height.
            if (position > 4)
            {
                if (okButton != null)
                {
                    while (names[position].transform.position.y < okButton.transform.position.y)
                    {
                        scrollRect.verticalNormalizedPosition -= Time.deltaTime / 4;
                        yield return null;
                    }
                }
            }
            if (okButton != null)
            {
                okButton.interactable = true;
            }
            darkener.gameObject.SetActive(true);
            darkenerMask.gameObject.SetActive(true);
            // Focus moves to the ranked field so keyboard input goes straight into it.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(names[position].gameObject);
            while (!okPressed)
            {
                yield return new WaitForEndOfFrame();
            }
            darkener.gameObject.SetActive(false);
            darkenerMask.gameObject.SetActive(false);
            names[position].interactable = false;
            ToggleRaycast(names[position], false);
            // The raw text is saved as the last name and added to the highscores before a blank
            // name is swapped for the rank label, so the label is only displayed, never stored.
            // SaveName(true) has already turned an empty field into a single space.
            PlayerPrefs.SetString(Encryption.EncryptString("HsLastInputName", PusteblumePrefs.Instance.pass), names[position].text);
            PusteblumePrefs.Instance.AddScore(score, names[position].text);
            if (string.IsNullOrEmpty(names[position].text.Trim()))
            {
                names[position].text = Localisator.Localize("Platz ", "Rang ", "Rank ") + (position + 1);
            }
        }

        // Cleared so the next game over waits for a fresh press.
        okPressed = false;
    }

    /// <summary>
    /// Ends the wait in GameOverCoroutine and unlocks the finished screen. With addName true,
    /// position must be a valid names index, and an empty or whitespace-only name is replaced by a
    /// single space.
    /// </summary>
    public void SaveName(bool addName)
    {
        if (addName && string.IsNullOrEmpty(names[position].text.Trim()))
        {
            names[position].text = " ";
        }
        okPressed = true;
        if (okButton != null)
        {
            okButton.gameObject.SetActive(false);
        }
        if (backButton != null)
        {
            backButton.interactable = true;
        }
        if (replayButton != null)
        {
            replayButton.interactable = true;
        }
        if (globalButton != null)
        {
            globalButton.interactable = true;
        }
        scrollRect.vertical = true;
        vertSlider.interactable = true;
    }

    public void OnBackPress()
    {
        // Back and restart share FadeOut; a press while a fade is running is ignored.
        if (FadeOutCoroutine == null)
        {
            FadeOutCoroutine = StartCoroutine(FadeOut(false));
        }
    }

    public void OnRestartPress()
    {
        if (FadeOutCoroutine == null)
        {
            FadeOutCoroutine = StartCoroutine(FadeOut(true));
        }
    }

    public void OnGlobalPress()
    {
        Root.Instance.GlobalLeaderboard(true);
    }

    /// <summary>
    /// Show and ShowHighscore keep only the latest callback. Finish invokes the game-over callback
    /// once and clears it, while FinishHighscore leaves its callback set.
    /// </summary>
    public void ShowHighscore(HighscoreCallback callback)
    {
        m_highscoreCallback = callback;
        m_Highscore.SetActive(true);
    }

    public void Show(GameOverCallback callback)
    {
        m_gameOverCallback = callback;
        m_GameOver.SetActive(true);
    }

    public void Hide()
    {
        m_GameOver.SetActive(false);
        m_Highscore.SetActive(false);
    }

    public void Finish()
    {
        if (m_gameOverCallback != null)
        {
            m_gameOverCallback();
        }
        m_gameOverCallback = null;
        Hide();
    }

    public void FinishHighscore()
    {
        if (m_highscoreCallback != null && m_HighscoreName)
        {
            m_highscoreCallback(m_HighscoreName.text);
        }
        Hide();
    }

    /// <summary>
    /// Reports whether the table background is active in the hierarchy; GameOverCoroutine turns it
    /// on once the table is filled.
    /// </summary>
    public bool IsActive()
    {
        return highscoreBG.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The slider is shifted 1000 units right for the duration of the fade and shifted back at the
    /// end. The background and its texts lose alpha at deltaTime per frame, about one second from
    /// full opacity. The loop watches only the background, so the texts are then set exactly to 0.
    /// </summary>
    private IEnumerator FadeOut(bool restart)
    {
        // true includes inactive children, so hidden texts are faded too.
        List<Text> toFadeTexts = scoreListBg.GetComponentsInChildren<Text>(true).ToList();
        Vector2 vec = vertSlider.GetComponent<RectTransform>().anchoredPosition;
        vec.x += 1000;
        vertSlider.GetComponent<RectTransform>().anchoredPosition = vec;
        while (scoreListBg.color.a > 0)
        {
            Color col = scoreListBg.color;

            col.a -= Time.deltaTime;
            scoreListBg.color = col;
            foreach (Text t in toFadeTexts)
            {
                Color color = t.color;
                color.a -= Time.deltaTime;
                t.color = color;
            }
            yield return null;
        }
        foreach (Text t in toFadeTexts)
        {
            Color col = t.color;
            col.a = 0;
            t.color = col;
        }

        // Restart goes through Root.RestartEndless; otherwise the level is ended through Counter
        // and the witch's followers are reset.
        if (restart)
        {
            Root.Instance.RestartEndless();
        }
        else
        {
            Counter.Instance.LevelEnd(true);
            WitchController.Instance.ResetFollowers();
        }
        // The list is hidden and the slider restored before the handle is cleared, so another fade
        // can start only after this cleanup.
        scrollRect.gameObject.SetActive(false);
        vec.x -= 1000;
        vertSlider.GetComponent<RectTransform>().anchoredPosition = vec;
        FadeOutCoroutine = null;
    }

    /// <summary>
    /// Sets raycastTarget on the field's text and placeholder graphics, which decides whether
    /// pointer hits on those graphics count.
    /// </summary>
    private void ToggleRaycast(InputField field, bool canRaycast)
    {
        field.textComponent.raycastTarget = canRaycast;
        field.placeholder.raycastTarget = canRaycast;
    }
}
