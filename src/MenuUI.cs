/*
 * Drives a Unity main-menu canvas made of popups: highscores, credits, privacy, parental gate,
 * parents settings, internet info, chapter choice and tutorials. Most show handlers return early
 * while the shared Root.Instance.menuOpened flag is set, then set it, and the matching hide
 * handlers clear it, so that flag keeps a second popup from opening over the first. ClickCheck
 * closes one open popup per call in a fixed priority order. Update keeps the canvas camera,
 * loading text and mute state in step with PusteblumePrefs every frame, while FixedUpdate and the
 * OnChange handlers keep scroll views and sliders mirrored. Starting play runs StartPressed, then
 * ShowChapterPopup, then ContinueChapter or ChapterSelect, then StartGame, which hands off to
 * MainUIController.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MonoBehaviour {

    [Header ("Other UI Elements")]
    [SerializeField] Transform m_Windmill;
    [SerializeField] Canvas menuCanvas;

    public Image viewBlocker;

#region Privacy UI
    [Header ("Privacy UI")]
    [SerializeField] GameObject privacyDlgObj;
    [SerializeField] Image privacyBG;
    [SerializeField] GameObject textGermanObj;
    [SerializeField] GameObject textEnglishObj;
    [SerializeField] RectTransform rectTransformD;
    [SerializeField] RectTransform rectTransformEN;
    [SerializeField] ScrollRect privacyScrollView;
    [SerializeField] Slider privacySlider;
#endregion

#region Highscore UI
    [Header ("Highscore UI")]
    [SerializeField] Text rankText;
    [SerializeField] Text nameText;
    [SerializeField] Text scoreText;
    [SerializeField] GameObject highscore;
    [SerializeField] Image highscoreBG;
    [SerializeField] ScrollRect highscoreScrollView;
    [SerializeField] Slider highscoreSlider;
    [SerializeField] Button globalButton;
#endregion

#region Credits UI
    [Header ("Credits UI")]
    [SerializeField] GameObject creditsObj;
    [SerializeField] Image creditsBG;
#endregion

#region Audio UI
    [Header ("Audio UI")]
    [SerializeField] GameObject soundDisableObj;
#endregion

#region Parental UI
    [Header ("Parental UI")]
    [SerializeField] GameObject m_ParentsGate;
    [SerializeField] Image m_ParentsBG;

    [SerializeField] Text m_Question;
    [SerializeField] Image correct;
    [SerializeField] Image wrong;
    [SerializeField] GameObject parentsWindow;
    [SerializeField] Image parentsBG;
    [SerializeField] Image resetBG;
    [SerializeField] Text resetInfoText;
    [SerializeField] Image globalHSCross;
#endregion

#region Internet Info UI
    [Header ("Internet Info UI")]
    [SerializeField] GameObject infoUI;
    [SerializeField] Image infoBG;
    [SerializeField] Text infoText;
#endregion

#region Chapter UI
    [Header ("Chapter UI")]
    [SerializeField] GameObject m_chapterSelectionPopup;
    [SerializeField] Text chapterSelectionTitle;
    [SerializeField] GameObject m_chapterPopup;
    [SerializeField] Image m_chapterPopupBG;
    [SerializeField] Text restartDE;
    [SerializeField] Text restartEN;
    [SerializeField] Text restartFR;
    [SerializeField] Button restartYes;
    [SerializeField] Button restartNo;
#endregion

#region Tutorial UI
    [Header ("Tutorial UI")]
    [SerializeField] GameObject m_tutorialPopup;
#endregion

#region Loading bar UI
    [Header ("Loading bar")]
    [SerializeField] internal RectTransform loadingBar;
    [SerializeField] internal Image loadingProgress;
    [SerializeField] Text loadingText;
#endregion

    /// <summary>
    /// Overwritten from PusteblumePrefs in every Update, so a value set from outside lasts at most
    /// until the next frame unless it is also saved to the prefs.
    /// </summary>
    public bool soundOn = true;

    /// <summary>
    /// Starts as the default SystemLanguage value, so the loading text is first written on the
    /// first frame whose stored language differs from that default.
    /// </summary>
    private SystemLanguage lastLang;

    /// <summary>
    /// Holds -1 until ShowParental draws a value from 2 to 9, so no button number in that range
    /// matches before a question has been asked.
    /// </summary>
    private int m_answer = -1;
    /// <summary>
    /// Non-null while ShowResult runs; ParentalAnswer checks it to ignore further taps during the
    /// fill animation.
    /// </summary>
    private Coroutine resultCo = null;

    /// <summary>
    /// Set by ShowChapterSelection and read later by StartAt; it stays false if StartAt is reached
    /// through StartPressed before any chapter selection was opened.
    /// </summary>
    private bool startAsEbook = false;

    /// <summary>
    /// Puts the loading bar back at y = -50 with an empty fill and logs an error if any of the nine
    /// listed references is unassigned; the other serialized references are not checked here.
    /// </summary>
    private void Start(){

        if (loadingBar.anchoredPosition.y != -50) {
            loadingBar.anchoredPosition = new Vector2(0, -50);
        }

        if (loadingProgress.fillAmount != 0) {
            loadingProgress.fillAmount = 0;
        }

        if (restartDE == null || restartEN == null || restartFR == null || restartYes == null || restartNo == null ||
            correct == null || wrong == null || resetBG == null || parentsBG == null)
            Debugging.Error("An Object in MenuUI has not been set in the Inspector");
    }

    private void Update() {

        // Rebinds the canvas whenever Root exposes a different preload camera, so the menu keeps
        // rendering through whatever camera Root currently holds.
        if (menuCanvas.worldCamera != Root.Instance.m_preloadCamera)
            menuCanvas.worldCamera = Root.Instance.m_preloadCamera;

        SystemLanguage langCheck = PusteblumePrefs.Instance.GetLanguage();
        if (langCheck != lastLang) {
            // Localize takes the German, French and English strings in that order here and in
            // every other call in this class.
            loadingText.text = Localisator.Localize("Laden...", "Chargement...", "Loading...");
            lastLang = langCheck;
        }

        // Reading the pref and calling SetUIStatus every frame makes AudioListener.pause follow
        // the stored setting even when it changes outside this class.
        soundOn = PusteblumePrefs.Instance.GetSoundOn();

        SetUIStatus();
        // Spins the windmill around its own forward axis at 45 degrees per second, independent of
        // frame rate; at 60 fps that is 0.75 degrees per frame.
        m_Windmill.Rotate(m_Windmill.forward, -Time.deltaTime * 45, Space.World);
    }

    private void FixedUpdate() {

        // Copies each scroll position into its slider while both are visible; the slider's
        // OnChange handler writes the value back, so dragging either control moves the other.
        if (highscoreScrollView.gameObject.activeInHierarchy && highscoreSlider.gameObject.activeInHierarchy)
            highscoreSlider.value = highscoreScrollView.verticalNormalizedPosition;

        if (privacyScrollView.gameObject.activeInHierarchy && privacySlider.gameObject.activeInHierarchy)
            privacySlider.value = privacyScrollView.verticalNormalizedPosition;
    }

    /// <summary>
    /// Does nothing unless a popup has set menuOpened. While the reset dialog is open, it returns
    /// to the parents window instead of closing everything.
    /// </summary>
    public void ClickCheck() {

        if (!Root.Instance.menuOpened)
            return;

        if (m_chapterPopup.activeInHierarchy)
            CloseChapterWindow();
        else if (highscore.activeInHierarchy)
            HideHighScore();
        else if (m_chapterSelectionPopup.activeInHierarchy)
            HideChapterSelection();
        else if (m_tutorialPopup.activeInHierarchy)
            HideTutorials();
        else if (parentsWindow.activeInHierarchy)
            HideParentsWindow();
        else if (MainUIController.Instance.m_ResetDialog.activeInHierarchy)
            ToggleParentsWindow();
        else if (creditsObj.activeInHierarchy)
            HideCredits();
        else if (infoUI.activeInHierarchy)
            HideInfo();
        else if (m_ParentsGate.activeInHierarchy)
            HideParental();
        else if (privacyDlgObj.activeInHierarchy)
            HidePrivacy();
    }

    /// <summary>
    /// Sets the start node and then goes through RestartChapter, so a chosen chapter always starts
    /// with VideoSeek reset to 0.
    /// </summary>
    public void StartAt(int chapterNum) {

        Root.Instance.m_StartNode = chapterNum;
        HideChapterSelection();
        RestartChapter(startAsEbook);
    }

#region Highscore

    /// <summary>
    /// Builds three parallel columns joined by CRLF line breaks, one line per stored slot, so rank,
    /// name and score line up row by row.
    /// </summary>
    public void ShowHighscore() { // button
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        globalButton.gameObject.SetActive(PusteblumePrefs.Instance.GlobalHSEnabled);

        int[] scores = PusteblumePrefs.Instance.GetHighScores();
        string[] names = PusteblumePrefs.Instance.GetHighScoreNames();

        string ranks = string.Empty, outNames = string.Empty, outScores = string.Empty;

        // If the score and name arrays differ in length, all three columns are left empty.
        if (scores.Length == names.Length) {
            for (int i = 0; i < scores.Length; i++) {
                // A separator is added before every entry except the first, so no column ends with
                // a line break.
                if (ranks != string.Empty) ranks += "\r\n";
                if (outNames != string.Empty) outNames += "\r\n";
                if (outScores != string.Empty) outScores += "\r\n";

                // A slot with a score of 0 or less, or with a blank name, shows the placeholder
                // "Rank n". For example, scores {120, 0} with names {" ", "X"} give "1. \r\n2. ",
                // "Rank 1\r\nRank 2" and "120\r\n0".
                if (scores[i] > 0) {
                    ranks += (i + 1).ToString() + ". ";
                    if (string.IsNullOrEmpty(names[i].Trim()))
                        outNames += Localisator.Localize("Platz ", "Rang ", "Rank ") + (i + 1);
                    else
                        outNames += names[i];

                    outScores += scores[i];
                } else {
                    ranks += (i + 1).ToString() + ". ";
                    outNames += Localisator.Localize("Platz ", "Rang ", "Rank ") + (i + 1);
                    outScores += "0";
                }
            }
        }

        rankText.text = ranks;
        nameText.text = outNames;
        scoreText.text = outScores;

        // Taps on pixels of the background whose alpha is below 0.2 are not caught by it; the
        // other popups use the same threshold.
        highscoreBG.alphaHitTestMinimumThreshold = 0.2F;
        highscore.SetActive(true);
    }
    /// <summary>
    /// Scrolls back to the top, where the value is 1, so the list opens at rank 1 the next time.
    /// </summary>
    public void HideHighScore() { // button
        highscore.SetActive(false);
        highscoreScrollView.verticalNormalizedPosition = 1f;

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }

    public void OnChangeHighscorePos() {
        highscoreScrollView.verticalNormalizedPosition = highscoreSlider.value;
    }

    public void ShowGlobal() { // button
        Root.Instance.GlobalLeaderboard(true);
    }
#endregion

#region Credits

    public void ShowCredits() { // button
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        if (creditsObj)
            creditsObj.SetActive(true);
        creditsBG.alphaHitTestMinimumThreshold = 0.2F;
    }

    public void HideCredits() { // button
        if (creditsObj)
            creditsObj.SetActive(false);

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }
#endregion

#region Audio

    /// <summary>
    /// AudioListener.pause pauses or resumes all audio in the scene at once.
    /// </summary>
    public void Mute(bool mute) {
        AudioListener.pause = mute;
    }

    /// <summary>
    /// Shows the disabled-sound overlay when sound is off. If the overlay object is unassigned,
    /// muting is skipped as well.
    /// </summary>
    private void SetUIStatus() {
        if (soundDisableObj) {
            if (soundOn) {
                soundDisableObj.SetActive(false);
                Mute(false);
            } else {
                soundDisableObj.SetActive(true);
                Mute(true);
            }
        }
    }

    /// <summary>
    /// Saving the new value matters because Update reloads soundOn from the prefs on the next
    /// frame.
    /// </summary>
    public void AudioPressed() { // button
        soundOn = !soundOn;
        PusteblumePrefs.Instance.SetSoundOn(soundOn);
        SetUIStatus();
    }
#endregion

#region Privacy UI

    public void ShowPrivacy() { // Button
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        privacyDlgObj.SetActive(true);
        privacyBG.alphaHitTestMinimumThreshold = 0.2F;
        // Only German gets the German text; every other language, French included, gets the
        // English one.
        switch (PusteblumePrefs.Instance.GetLanguage()) {
            case SystemLanguage.German:
                textGermanObj.SetActive(true);
                textEnglishObj.SetActive(false);
                break;
            default:
                textGermanObj.SetActive(false);
                textEnglishObj.SetActive(true);
                break;
        }
    }

    public void OnChangePrivacyPos() {
        privacyScrollView.verticalNormalizedPosition = privacySlider.value;
    }

    public void HidePrivacy() { // Button
        privacyDlgObj.SetActive(false);
        privacyScrollView.verticalNormalizedPosition = 1f;

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }
#endregion

#region Parental

    /// <summary>
    /// Resets both result fills and asks a division question whose answer is m_answer.
    /// </summary>
    public void ShowParental() {
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        if (correct != null) correct.fillAmount = 0;
        if (wrong != null) wrong.fillAmount = 0;

        // Random.Range with int arguments excludes the upper bound, so both numbers lie from 2 to
        // 9.
        m_answer = Random.Range(2,10);
        int other = Random.Range(2, 10);

        // Showing the product divided by the second number makes m_answer the expected result; for
        // example, 7 and 4 give "28/4=?" with answer 7.
        m_Question.text = (m_answer * other).ToString() + "/" + other.ToString() + "=?";

        m_ParentsGate.SetActive(true);
        m_ParentsBG.alphaHitTestMinimumThreshold = 0.2F;
        // The cross is shown while global highscores are disabled.
        globalHSCross.gameObject.SetActive(!PusteblumePrefs.Instance.GlobalHSEnabled);
    }

    /// <summary>
    /// Enabling goes through the info dialog and needs confirmation in AcceptGlobal, while
    /// disabling takes effect at once.
    /// </summary>
    public void ToggleGlobalHS() {
        if (!PusteblumePrefs.Instance.GlobalHSEnabled) {
            ShowInfo();
        } else {
            PusteblumePrefs.Instance.GlobalHSEnabled = false;
            globalHSCross.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Swaps the parents window for the info dialog; HideInfo reverses the swap.
    /// </summary>
    private void ShowInfo() {
        infoText.text = Localisator.Localize("Eine Internetverbindung wird hergestellt und du wirst bei Google Play Services eingeloggt. Möchtest du fortfahren und die globalen Highscore-listen aktivieren?",
                                             "Une connection internet va être établie et vous serez connecté au Google Play Services. Voulez-vous continuer et activer les classements mondiaux?",
                                             "An internet connection will be established and you will be logged into Google Play Services. Do you want to continue and activate the global leaderboards?");

        parentsWindow.SetActive(false);
        if (infoUI) {
            infoUI.SetActive(true);
        }
        infoBG.alphaHitTestMinimumThreshold = 0.2F;
    }

    public void HideInfo() {

        if (infoUI) {
            infoUI.SetActive(false);
        }

        parentsWindow.SetActive(true);
    }

    /// <summary>
    /// Either choice goes back to the parents window through HideInfo; only acceptance stores the
    /// setting and calls Root.GlobalFunctions.
    /// </summary>
    public void AcceptGlobal(bool accepted) {
        if (accepted) {
            PusteblumePrefs.Instance.GlobalHSEnabled = true;
            Root.Instance.GlobalFunctions();
            globalHSCross.gameObject.SetActive(false);
        }

        HideInfo();
    }

    /// <summary>
    /// Leaves menuOpened set when the parents window is open, since that window takes over the open
    /// popup slot after a correct answer.
    /// </summary>
    public void HideParental() {
        m_ParentsGate.SetActive(false);

        if (Root.Instance.menuOpened && !parentsWindow.activeInHierarchy)
            Root.Instance.menuOpened = false;
    }

    public void ParentalAnswer(int number) {
        if (resultCo == null)
            if (m_answer == number) // correct answer
                resultCo = StartCoroutine(ShowResult(true));
            else                    // wrong answer
                resultCo = StartCoroutine(ShowResult(false));
    }

    /// <summary>
    /// Fills the correct or wrong image from 0 to 1 over about one second, then waits 0.2 s. On
    /// success, the parents window opens before HideParental, so HideParental sees it active and
    /// keeps menuOpened set.
    /// </summary>
    private IEnumerator ShowResult(bool success) {
        Image toFade = success ? correct : wrong;

        while (toFade.fillAmount < 1) {
            toFade.fillAmount += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        if (success)
            ShowParentsWindow();

        HideParental();
        resultCo = null;
    }

    private void ShowParentsWindow() {
        parentsWindow.SetActive(true);
        if (parentsBG != null)
            parentsBG.alphaHitTestMinimumThreshold = 0.2F;
    }

    /// <summary>
    /// Returns from the reset dialog to the parents window and sets menuOpened without checking it
    /// first.
    /// </summary>
    private void ToggleParentsWindow() {
        MainUIController.Instance.m_ResetDialog.SetActive(false);
        creditsObj.SetActive(false);
        parentsWindow.SetActive(true);
        Root.Instance.menuOpened = true;
    }

    /// <summary>
    /// Also hides the reset dialog and the credits, so one call clears everything the parents area
    /// may have opened.
    /// </summary>
    public void HideParentsWindow() {
        parentsWindow.SetActive(false);
        MainUIController.Instance.m_ResetDialog.SetActive(false);
        creditsObj.SetActive(false);

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }

    /// <summary>
    /// Replaces the parents window with the reset confirmation dialog owned by MainUIController.
    /// </summary>
    public void PressedReset() {
        parentsWindow.SetActive(false);
        resetInfoText.text = Localisator.Localize("Willst du die App wirklich zurücksetzen?\n\nAlle Spielfortschritte gehen verloren.",
                                                 "Voulez-vous vraiment réinitialiser l'app?\n\nTout progrès sera perdu.",
                                                 "Do you really want to reset this app?\n\nAll game prograss will be lost.");
        MainUIController.Instance.m_ResetDialog.SetActive(true);
        if (resetBG != null)
            resetBG.alphaHitTestMinimumThreshold = 0.2F;
    }

    /// <summary>
    /// On confirmation, wipes every PlayerPrefs key, restores the story and last-scene state,
    /// reloads the prefs, saves and refreshes MainUIController. Either answer ends back in the
    /// parents window.
    /// </summary>
    public void ResetPrefs(bool reset) {
        if (reset) {
            PlayerPrefs.DeleteAll();
            PusteblumePrefs.Instance.SetStoryCompleted(false);
            PusteblumePrefs.Instance.ResetLastScene();
            PusteblumePrefs.Instance.LoadPlayerPrefs();
            PlayerPrefs.Save();
            MainUIController.Instance.SetStateUI();
        }

        ToggleParentsWindow();
    }
#endregion

#region Chapter UI

    /// <summary>
    /// Stores the chosen mode for StartAt before ChapterSelection builds its list.
    /// </summary>
    public void ShowChapterSelection(bool onlyEBook) { // Button
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        chapterSelectionTitle.text = Localisator.Localize("Kapitelauswahl", "Sélection du chapitre", "Chapter selection");

        startAsEbook = onlyEBook;

        ChapterSelection.Instance.SetupChapters(startAsEbook);
        m_chapterSelectionPopup.SetActive(true);
    }

    public void HideChapterSelection() { // Button
        m_chapterSelectionPopup.SetActive(false);

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }

    /// <summary>
    /// The first start ever goes straight to node 0. Later starts open the continue-or-choose popup
    /// in normal mode.
    /// </summary>
    public void StartPressed() { // Button

        if (!PusteblumePrefs.Instance.PlayedOnce) {
            PusteblumePrefs.Instance.PlayedOnce = true;

            StartAt(0);

        } else
            ShowChapterPopup(false);
    }

    /// <summary>
    /// Rewires the two buttons for the given mode and shows the question text in the current
    /// language.
    /// </summary>
    public void ShowChapterPopup(bool onlyEBook) {
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        m_chapterPopupBG.alphaHitTestMinimumThreshold = 0.2F;

        if (restartYes != null) {
            // Removing the old listeners first stops repeated openings from stacking handlers that
            // carry an older onlyEBook value.
            restartYes.onClick.RemoveAllListeners();
            restartYes.onClick.AddListener(() => ContinueChapter(onlyEBook));
        }
        if (restartNo != null) {
            restartNo.onClick.RemoveAllListeners();
            restartNo.onClick.AddListener(() => ChapterSelect(onlyEBook));
        }

        // Hides all three texts, then shows one: German, French, or English for any other
        // language.
        if (restartDE != null) restartDE.gameObject.SetActive(false);
        if (restartFR != null) restartFR.gameObject.SetActive(false);
        if (restartEN != null) restartEN.gameObject.SetActive(false);
        switch (PusteblumePrefs.Instance.GetLanguage()) {
            case SystemLanguage.German:
                if (restartDE != null) restartDE.gameObject.SetActive(true);
                break;
            case SystemLanguage.French:
                if (restartFR != null) restartFR.gameObject.SetActive(true);
                break;
            default:
                if (restartEN != null) restartEN.gameObject.SetActive(true);
                break;
        }
        m_chapterPopup.SetActive(true);
    }

    /// <summary>
    /// CloseChapterWindow clears menuOpened first; without that, ShowChapterSelection would return
    /// early because the flag is still set.
    /// </summary>
    public void ChapterSelect(bool onlyEBook) { // button
        CloseChapterWindow();

        ShowChapterSelection(onlyEBook);
    }

    /// <summary>
    /// Stores 0 under the "VideoSeek" key, then takes the same path as ContinueChapter.
    /// </summary>
    public void RestartChapter(bool onlyEBook) { // button
        PlayerPrefs.SetInt("VideoSeek", 0);
        ContinueChapter(onlyEBook);
    }

    public void ContinueChapter(bool onlyEBook) { // button

        if (m_chapterPopup.activeInHierarchy)
            CloseChapterWindow();

        StartGame(onlyEBook);
    }

    /// <summary>
    /// Starts the fade-out of the menu music if a StartMenuAudio exists, then hands off to the
    /// e-book or normal start in MainUIController and clears menuOpened.
    /// </summary>
    private void StartGame(bool onlyEBook) {
        StartMenuAudio obj = GameObject.FindObjectOfType<StartMenuAudio>();
        if (obj) {
            obj.SlowMute();
        }

        if (onlyEBook)
            MainUIController.Instance.StartEbookPressed ();
        else
            MainUIController.Instance.StartButtonPressed();

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }

    /// <summary>
    /// Used both by ClickCheck and before the chapter flow moves on, so the popup never stays open
    /// while the flag is cleared.
    /// </summary>
    private void CloseChapterWindow() {
        m_chapterPopup.SetActive(false);

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }
#endregion
#region Tutorials

    /// <summary>
    /// Uses the same menuOpened guard as the other popups; HideTutorials clears the flag again.
    /// </summary>
    public void ShowTutorials() { // Button
        if (Root.Instance.menuOpened)
            return;

        Root.Instance.menuOpened = true;

        m_tutorialPopup.SetActive(true);
    }

    public void HideTutorials() { // Button
        m_tutorialPopup.SetActive(false);

        if (Root.Instance.menuOpened)
            Root.Instance.menuOpened = false;
    }
#endregion
}
