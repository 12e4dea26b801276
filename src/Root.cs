/*
 * Drives the app's two play modes as coroutines on a persistent singleton. The story run walks
 * m_storyNodes in order, switching between additively loaded e-book scenes and flyer levels. The
 * endless run picks random entries from m_endlessFlyer until the flyer reports game over. Both
 * runs share m_GameRunning, m_skip and m_flyerRunning: Skip cuts waits short, FlyerFinished ends a
 * level wait, and LoadStartMenu stops the stored coroutines and reloads the start menu. E-book
 * scenes are found by scene name in a dictionary that AddEBookChapter fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;

public class Root : MonoBehaviour
{
	/// <summary>
	/// Story sequence; m_StartNode and chapter index it 1-based.
	/// </summary>
	[SerializeField]
	private List<StoryNode> m_storyNodes;
	[SerializeField]
	private List<StoryNode> m_endlessFlyer;
	[SerializeField]
	private List<StoryNode> m_ebook;

	internal bool menuOpened = false;
	private static Root _instance;
	public StartAction StartCallback = null;
	[SerializeField]
	internal UnityEngine.Camera m_preloadCamera;
	public bool m_FirstStart = true;
	/// <summary>
	/// Both runs wait for this before a node begins; RestartEndlessCo sets it to skip that wait.
	/// </summary>
	public bool m_StartButtonPressed = false;
	/// <summary>
	/// Set true when a flyer level starts; the runs poll it until FlyerFinished clears it.
	/// </summary>
	private bool m_flyerRunning = false;
	/// <summary>
	/// Set by Skip; it ends the current countdown or level wait, and each run resets it before its
	/// next wait.
	/// </summary>
	private bool m_skip = false;
	/// <summary>
	/// 1-based position in m_storyNodes where StartEbook begins; it is clamped there before use.
	/// </summary>
	public int m_StartNode;
	/// <summary>
	/// Keyed by e-book scene name, which PauseStoryNode matches against StoryNode.EBookSceneName.
	/// </summary>
	private Dictionary<string, EBookStory> m_ebookChapter = new Dictionary<string, EBookStory>();
	/// <summary>
	/// Guards StartFlyer and StartEbook so only one run's body executes at a time; cleared when a
	/// run returns to the menu.
	/// </summary>
	internal bool m_GameRunning = false;

	/// <summary>
	/// Handles kept so StartStory and StartEndlessFlyer do not start a second run and LoadStartMenu
	/// can stop the running one.
	/// </summary>
	private Coroutine eBookCoroutine;
	private Coroutine flyerCoroutine;

	[Header("Group spawns")]
	public GameObject triangleS;
    public GameObject triangleM;
    public GameObject triangleL;
    public GameObject circle;
    public GameObject lineS;
    public GameObject lineM;
    public GameObject lineL;
    [Header("Pusteblumen-Anordnung (TESTING)")]
    [Tooltip("Eine einzige Anordnung zwingen")]
    public ObstacleLayer.SpawnMode spawnMode;
    [Tooltip("Auf TRUE setzen, um das zick-zack spawning zu beeinflussen")]
    public bool affectZigzagSpawning = false;
    [Range(1,5)]
    public int zigzagMinHeight = 1;
    [Range(1,5)]
    public int zigzagMaxHeight = 5;
    [Range(1,100)]
    public int zigzagMinLength = 1;
    [Range(1,100)]
    public int zigzagMaxLength = 4;

    /// <summary>
    /// While true, the StartEbook countdowns stop advancing, so e-book timing follows pauses.
    /// </summary>
    internal bool isPaused;
    internal int lastBG = -1;
    /// <summary>
    /// A scene load started ahead of time by LoadNextScene; the next e-book node reuses it instead
    /// of loading the scene again.
    /// </summary>
    private AsyncOperation m_nextLoader = null;
    /// <summary>
    /// 1-based number of the story node being processed, written to the saved prefs.
    /// </summary>
    internal int chapter = 0;
    internal StoryNodeType currentChapter = StoryNodeType.None;

    /// <summary>
    /// If no instance exists, spawns the Root prefab from Resources and relies on its Awake setting
    /// _instance before the getter returns.
    /// </summary>
    public static Root Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = Instantiate(Resources.Load("Root")) as GameObject;
                go.name = "Root";
            }
            return _instance;
        }
    }

	/// <summary>
	/// A duplicate name is logged and the old entry replaced, so the newest chapter object wins.
	/// </summary>
	public void AddEBookChapter(string name, EBookStory chapter)
	{
		Debugging.Info("AddEBookChapter: " + name);
		if (m_ebookChapter.ContainsKey(name))
		{
			Debugging.Error("EBookChapter Key exits: " + name);
			RemoveEBookChapter(name);
		}
		m_ebookChapter.Add(name, chapter);
	}

	public void RemoveEBookChapter(string name)
	{
		m_ebookChapter.Remove(name);
	}

	private float m_spawnRateAdjustment = 2f;
	/// <summary>
	/// Clamped to 1..2, so setting 3 stores 2 and 0.5 stores 1; StartFlyer resets it to 2.
	/// </summary>
	internal float SpawnRate
	{
		get { return m_spawnRateAdjustment; }
		set
		{
			m_spawnRateAdjustment = Mathf.Clamp(value, 1, 2);
		}
	}

	/// <summary>
	/// Hides a registered e-book scene's root object and camera so a loaded scene stays invisible
	/// until StartEbook shows it. Returns null when no chapter is registered under the node's scene
	/// name.
	/// </summary>
	private EBookStory PauseStoryNode(StoryNode storyNode)
	{
		EBookStory ebookchapter = null;
		m_ebookChapter.TryGetValue(storyNode.EBookSceneName, out ebookchapter);
		if (ebookchapter != null)
		{
			ebookchapter.gameObject.SetActive(false);
			if (ebookchapter.MainCamera != null)
			{
				ebookchapter.MainCamera.gameObject.SetActive(false);
			}
		}
		return ebookchapter;
	}

	/// <summary>
	/// Endless mode: loads GameStart if no Flyer exists yet, then plays random flyer levels one
	/// after another until the flyer reports game over, then returns to the start menu.
	/// </summary>
	public IEnumerator StartFlyer()
	{
		if(m_GameRunning)
			yield break;
		m_GameRunning = true;

		if (Flyer.Instance == null)
		{
			AsyncOperation loaderGame = SceneManager.LoadSceneAsync("GameStart", LoadSceneMode.Additive);
			MenuUI menu = FindObjectOfType<MenuUI>();
			while (!loaderGame.isDone)
			{
				if(menu.loadingBar.anchoredPosition.y != 50)
				    menu.loadingBar.anchoredPosition = new Vector2(0,50);
				menu.loadingProgress.fillAmount = loaderGame.progress;
				yield return null;
			}
			menu.loadingProgress.fillAmount = 1;
		}

		BlowballCurtainController.Instance.TriggerCurtain();
		// Lets the curtain animation run before the first level.
		yield return new WaitForSeconds(1.5f);

		Flyer flyer = Flyer.Instance;
		bool firstFlyerLevel = true; 

		Debugging.Info("StartFlyer Coroutine");
		// The last two picks are remembered and rerolled. With 5 levels and recent picks 2 then 4,
		// a roll of 2 or 4 is thrown away, so a level never repeats within three picks.
		int lastLevel = -1;
		int beforLastLevel = -1;
		SpawnRate = 2f;
		while (!flyer.IsGameOver()) {
			StoryUIController.Instance.Show();
		
			int dice = -1;
			while (dice == -1 || dice >= m_endlessFlyer.Count) {
				dice = UnityEngine.Random.Range (0, m_endlessFlyer.Count);
				if (dice == lastLevel || dice == beforLastLevel) {
					dice = -1;
				}
			}
			beforLastLevel = lastLevel;
			lastLevel = dice;
		
			Debugging.Info("Start Flyer: " + dice);
			StoryNode storyNode = m_endlessFlyer[dice];
			DestroyStartMenu();
			Debugging.Info("storyNode: " + storyNode.EBookSceneName + " Type: " + storyNode.StoryNodeType);
			// Nodes of any other type are passed over and a new level is rolled.
			if(storyNode.StoryNodeType == StoryNodeType.Flyer)
			{
				if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
				{
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}
				while (!m_StartButtonPressed)
				{
					yield return null;
				}
				DestroyStartMenu();
				Debugging.Info("startMenu destroyed");

				flyer = Flyer.Instance;
				Debugging.Info("game loaded");
				// The first level goes through StartGame; later levels swap in with ChangeLevel on
				// the same flyer.
				if (firstFlyerLevel)
				{
					Debugging.Info("start game");
					flyer.StartGame(storyNode, true);
					firstFlyerLevel = false;
				}
				else 
				{
					flyer.ChangeLevel(storyNode);
				}
				flyer.GoForIt();

				m_flyerRunning = true;
				m_skip = false;
				// FlyerFinished ends this wait and the next level is rolled.
				while (m_flyerRunning)
				{
					yield return null;
				}
			}
		}
		flyer.StopGame ();

		LoadStartMenu ();
		m_GameRunning = false;
		flyerCoroutine = null;
	}

	/// <summary>
	/// Waits 0.5 s, then loads the named scene additively into m_nextLoader and clears the UI's
	/// skipping flag once loading is done.
	/// </summary>
	private IEnumerator LoadNextScene (string name)
	{
		yield return new WaitForSeconds(0.5f);
		m_nextLoader = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
		while (!m_nextLoader.isDone)
		{
			yield return null;
		}
		FindObjectOfType<StoryUIController>().Skipping = false;
	}

	/// <summary>
	/// Waits 0.7 s after a flyer level starts, then unloads the previous e-book scene and frees
	/// unused memory.
	/// </summary>
	private IEnumerator DeleteEbook(EBookStory lastEBookStory)
	{
		yield return new WaitForSeconds(0.7f);
		SceneManager.UnloadSceneAsync(lastEBookStory.SceneName);
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// Story mode: plays m_storyNodes from m_StartNode on. Each e-book scene keeps playing while
    /// the run moves on, and its length is counted down before the next node takes over. With
    /// onlyEbook set, flyer nodes are skipped.
    /// </summary>
    public IEnumerator StartEbook(bool onlyEbook = false)
	{
		if (m_GameRunning == true)
		{
			yield break;
		}

		m_GameRunning = true;
		m_nextLoader = null;
		currentChapter = StoryNodeType.None;

		// Clamping: with 10 nodes and m_StartNode 12, a normal run starts at 9. An onlyEbook run
		// scans back from index 9 to the last e-book node, say index 7, and starts at 8. If none
		// is found it starts at 1.
		if (m_StartNode < 1){
			m_StartNode = 1;
		}
		if (m_StartNode > m_storyNodes.Count){
			if (!onlyEbook){
				m_StartNode = m_storyNodes.Count - 1;
			} else {
				int i = m_storyNodes.Count - 1;
				while(i > 0 && m_storyNodes[i].StoryNodeType !=StoryNodeType.EBook){
					i--;
				}
				m_StartNode = i + 1;
			}
		}

		MenuUI menu = FindObjectOfType<MenuUI>();

		AsyncOperation loaderGame = SceneManager.LoadSceneAsync("GameStart", LoadSceneMode.Additive);
		while (!loaderGame.isDone)
		{
			if(menu)
			{
				if(menu.loadingBar.anchoredPosition.y != 50)
				{
				    menu.loadingBar.anchoredPosition = new Vector2(0,50);
				}
				// When the first node is an e-book, GameStart fills only the first half of the bar
				// (progress 0.9 shows 0.45); the e-book load fills the rest.
				if(m_storyNodes[m_StartNode - 1].StoryNodeType == StoryNodeType.EBook)
					menu.loadingProgress.fillAmount = loaderGame.progress / 2;
				else
					menu.loadingProgress.fillAmount = loaderGame.progress;
			}
			yield return null;
		}
		
		if(menu) {
			if(m_storyNodes[m_StartNode - 1].StoryNodeType == StoryNodeType.EBook) {
				menu.loadingProgress.fillAmount = 0.5f;
			} else{
				menu.loadingProgress.fillAmount = 1;
			}
		}

		BlowballCurtainController.Instance.TriggerCurtain();
		yield return new WaitForSeconds(1.5f);

		// Remaining play time of the e-book started most recently. The next node counts it down
		// before it begins.
		float ebookSceneLength = 0;
		bool firstChapter = true;
		EBookStory ebookStory = null;
		EBookStory lastEBookStory = null;

		chapter = 0;

		// chapter counts skipped nodes as well, so it stays aligned with the 1-based m_StartNode.
		foreach (StoryNode storyNode in m_storyNodes)
		{
			chapter++;
			if (chapter < m_StartNode)
			{
				continue;
			}

			Debugging.Info("storyNode: " + storyNode.EBookSceneName + " Type: " + storyNode.StoryNodeType);
			if (storyNode.StoryNodeType == StoryNodeType.EBook)
			{
				currentChapter = StoryNodeType.EBook;
				if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
				{
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
				}

				m_skip = false;
				AsyncOperation loaderEBook = null;
				if (m_nextLoader != null)
				{
					loaderEBook = m_nextLoader;
				}
				else
				{
					loaderEBook = SceneManager.LoadSceneAsync(storyNode.EBookSceneName, LoadSceneMode.Additive);
				}
				m_nextLoader = null;
				if (loaderEBook == null)
				{
					Debugging.Error("Scene " + storyNode.EBookSceneName + " not found!");
					continue;
				}

				// While waiting for start or skip, the scene is hidden as soon as it finishes
				// loading, so it does not appear over the menu.
				while (!m_StartButtonPressed && !m_skip)
				{
					if (loaderEBook.isDone)
					{
						PauseStoryNode(storyNode);
					}
					yield return null;
				}

				// The e-book load maps onto the bar's second half: progress 0.6 shows 0.8.
				while (!loaderEBook.isDone)
				{
					if (menu)
					{
						if (menu.loadingBar.anchoredPosition.y != 50)
						{
						    menu.loadingBar.anchoredPosition = new Vector2(0, 50);
						}
						menu.loadingProgress.fillAmount = 0.5f + (loaderEBook.progress / 2);
					}
					yield return null;
				}

				if (menu)
				{
					menu.loadingProgress.fillAmount = 1;
				}

				FindObjectOfType<StoryUIController>().Skipping = false;
				StoryUIController.Instance.Show();

				ebookStory = PauseStoryNode(storyNode);
				DestroyStartMenu();
				m_skip = false;

				Debugging.Info("Ebook Scene: " + ebookSceneLength);
				// In onlyEbook mode after the first chapter, the countdown stops 3 s early so the
				// curtain can play. A remaining 40 s runs down to 3 s, then the curtain waits 3 s.
				float blowballCurtainTime = onlyEbook && !firstChapter ? 3f : 0f;
				float restLength = ebookSceneLength;
                while (!m_skip && restLength > blowballCurtainTime)
                {
                    if (!isPaused)
                    {
                        restLength -= Time.deltaTime;
                    }
                    yield return null;
                }

				PusteblumePrefs.Instance.SetLastScene(chapter);
				// Two story nodes make one unlocked chapter: nodes 1 and 2 give 1, nodes 3 and 4
				// give 2, node 5 gives 3.
				PusteblumePrefs.Instance.SetChapterUnlocked((chapter + 1) / 2);

				if (onlyEbook && !firstChapter) {
					BlowballCurtainController.Instance.TriggerCurtain();
					yield return new WaitForSeconds(blowballCurtainTime);
				}

				if (ebookStory != null)
				{
					ebookStory.gameObject.SetActive(true);
					// The root is active but its children are switched off until the scene's
					// PBSceneManager is available.
					foreach (Transform child in ebookStory.transform){
						child.gameObject.SetActive(false);
					}
					
					yield return new WaitWhile(() =>
					                           ebookStory.m_PBSceneManager == null);
					PBSceneManager sceneManager = ebookStory.m_PBSceneManager;
					if (sceneManager != null){
						// Only the first chapter keeps the stored seek position. A 60 s scene
						// sought to 15 s leaves 45 s, or 44 s in onlyEbook mode.
						if (!firstChapter){
							sceneManager.ResetSeekPosition();
						}
						
						Debugging.Info("ebookSceneLength: " + ebookStory.Length + " seekPosition: " + sceneManager.SeekPosition());
						ebookSceneLength = ebookStory.Length - sceneManager.SeekPosition();
						if (onlyEbook) {
							ebookSceneLength--;
						}
						StartCoroutine(sceneManager.MusicFader(ebookSceneLength));
					}
					else {
						Debugging.Error("sceneManager == null");
					}
				}
				else {
					Debugging.Error("EBookStory == null");
				}

				Debugging.Info("ebookSceneLength: " + ebookSceneLength);
				// The previous e-book is unloaded only after the new one is set up.
				if (lastEBookStory != null){
					SceneManager.UnloadSceneAsync(lastEBookStory.SceneName);
	
					GC.Collect();
					Resources.UnloadUnusedAssets();
				}

				lastEBookStory = ebookStory;
				
				// One frame passes before the new scene and camera are shown and started.
				yield return null;
				if (ebookStory != null)
				{
					ebookStory.gameObject.SetActive(true);
					if (ebookStory.MainCamera != null)
					{
						ebookStory.MainCamera.gameObject.SetActive(true);
					}
					ebookStory.StartEBookScene();
				}
			}
			else if (storyNode.StoryNodeType == StoryNodeType.Flyer)
			{
				if (onlyEbook) {
					continue;
				}
				m_skip = false;

				if (Counter.Instance != null)
				{
					Counter.Instance.ResetWheelPos();
				}

				Debugging.Info("Flyer Scene: " + ebookSceneLength);
				float restLength = ebookSceneLength;
				// Lets the preceding e-book finish playing before the curtain closes and the level
				// starts.
				while (!m_skip && restLength > 0)
				{
					if(!isPaused) {
						restLength -= Time.deltaTime;
					}
                    yield return null;
                }

				BlowballCurtainController.Instance.TriggerCurtain();
				yield return new WaitForSeconds(1.5f);

				currentChapter = StoryNodeType.Flyer;
				GameConstants.PBCharSpeedFactor = 0.035f;
				GameConstants.PBCharAngleSmooth = 5f;
				DestroyStartMenu();

				PusteblumePrefs.Instance.SetLastScene(chapter);
				
				// Waits until a Flyer object exists before starting the level.
				while (!Flyer.Instance)
				{
						yield return null;
				}

				if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
				{
						Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}

				Flyer flyer = Flyer.Instance;

				flyer.StartGame(storyNode, false);
				StoryUIController.Instance.Show();
				flyer.GoForIt();
				m_flyerRunning = true;
				m_skip = false;

				if (lastEBookStory != null)
				{
					StartCoroutine(DeleteEbook(lastEBookStory));
				}
				lastEBookStory = null;

				// chapter is this node's 1-based number, so m_storyNodes[chapter] is the next
				// node; its scene is preloaded while the level runs.
				if (m_storyNodes.Count > chapter)
				{
					StartCoroutine(LoadNextScene(m_storyNodes[chapter].EBookSceneName));
				}
				else
				{
					FindObjectOfType<StoryUIController>().Skipping = false;
				}

				// Ends when the level finishes or on skip; only a skip stops the flyer here.
				while (m_flyerRunning && !m_skip)
				{
					yield return null;
				}
				if(m_skip) {
					flyer.StopGame();
				}
				// No e-book is playing after a level, so the next node starts without waiting.
				ebookSceneLength = 0;
			}
			firstChapter = false;
		}

		// After the last node, the final e-book plays until 3 s remain.
		m_skip = false;
		FindObjectOfType<StoryUIController>().Skipping = false;
		float restTime = ebookSceneLength;
		while (!m_skip && restTime > 3f)
		{
			if(!isPaused) {
				restTime -= Time.deltaTime;
			}
			yield return null;
		}

		BlowballCurtainController.Instance.TriggerCurtain();
		// For 3 s of curtain, the end camera's orthographic size is eased toward 5 each frame.
		float endFadeTime = Time.time + 3f;
		while (Time.time < endFadeTime)
		{
			if (EndCamera.MovieCamera)
			{
				EndCamera.MovieCamera.orthographicSize = Mathf.Lerp(EndCamera.MovieCamera.orthographicSize, 5f, Time.deltaTime / 2f);
			}
			yield return null;
		}
		PlayerPrefs.SetInt("VideoSeek", 0);

		Debugging.Info("Story end");

		PusteblumePrefs.Instance.SetStoryCompleted(true);

		MainUIController.Instance.SetStateUI();
		StoryUIController.Instance.Hide();

		LoadStartMenu();
		m_GameRunning = false;

        eBookCoroutine = null;
    }

    public void Skip()
    {
        m_skip = true;
    }

    public void FlyerFinished()
    {
        m_flyerRunning = false;
    }

	/// <summary>
	/// Destroys the GameObject that carries a PusteblumePrefs component, if one is found.
	/// </summary>
	private void DestroyStartMenu()
		{
			PusteblumePrefs pbp = FindObjectOfType<PusteblumePrefs>();
			if (pbp != null)
			{
				Destroy(pbp.gameObject);
			}
		}

		/// <summary>
		/// Stops any stored run and its handle, restores the system sleep timeout, and loads
		/// Startmenu as a single scene, replacing all loaded scenes while Root persists.
		/// </summary>
		public void LoadStartMenu()
		{
			if (eBookCoroutine != null)
			{
				StopCoroutine(eBookCoroutine);
				eBookCoroutine = null;
			}

			if (flyerCoroutine != null)
			{
				StopCoroutine(flyerCoroutine);
				flyerCoroutine = null;
			}

			if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
			SceneManager.LoadScene("Startmenu");	
		}

		/// <summary>
		/// Stops gameplay and flyer, waits a frame, then ends the level wait and stops the flyer.
		/// </summary>
		IEnumerator LoadStartMenuCo()
		{
			if (GamePlayMain.Instance != null)
			{
				GamePlayMain.Instance.StopGame();
			}
			if (Flyer.Instance != null)
			{
				Flyer.Instance.FlyerRunning = false;
			}

			yield return null;

			FlyerFinished();
			if (Flyer.Instance != null)
			{
				Flyer.Instance.StopGame();
			}

			yield return null;
		}

		/// <summary>
		/// Loads GameStart in single mode, replacing the open scenes; Root survives through
		/// DontDestroyOnLoad.
		/// </summary>
		public void Restart()
		{
			Debugging.Error("Restart");
			m_FirstStart = false;
			SceneManager.LoadSceneAsync("GameStart");
		}

		public IEnumerator BackToMainPage()
		{
			yield return new WaitForEndOfFrame();
			Restart();
		}

		private void RestartGame()
		{
			StartCoroutine(BackToMainPage());
		}

		/// <summary>
		/// After GameOverSecToShow seconds, RestartGame leads through BackToMainPage, at the end of
		/// a frame, to Restart.
		/// </summary>
		public void GameOver()
		{
			Invoke("RestartGame", GameConstants.GameOverSecToShow);
		}
		
		public void RestartEndless()
		{
			StartCoroutine(RestartEndlessCo());
		}

		/// <summary>
		/// Stops the current endless game and waits until the endless run has ended and a MenuUI
		/// exists. It then blocks the menu view and starts a new endless run with the start already
		/// pressed, so no button wait follows.
		/// </summary>
		IEnumerator RestartEndlessCo()
		{
			GamePlayMain.Instance.StopGame();
			Flyer.Instance.FlyerRunning = false;
			
			yield return null;
			
			Instance.FlyerFinished();
			Flyer.Instance.StopGame();
			
			yield return new WaitWhile(() => flyerCoroutine != null || !FindObjectOfType<MenuUI>());

			FindObjectOfType<MenuUI>().viewBlocker.gameObject.SetActive(true);

			Instance.m_StartButtonPressed = true;
			Instance.StartEndlessFlyer();
		}
		
		/// <summary>
		/// The first instance becomes the singleton and sets up Play Games; any later one is
		/// destroyed. The survivor persists across scene loads.
		/// </summary>
		private void Awake()
		{
			if (_instance != null)
			{
				Debugging.Warning("a second instance of Root has been spawned, destroying...");
				Destroy(gameObject);
			}
			else
			{
				_instance = this;
				GlobalFunctions();
			}
			DontDestroyOnLoad(this);
		}
		
		/// <summary>
		/// Activates Play Games and schedules sign-in only when the global highscore setting is on.
		/// </summary>
		public void GlobalFunctions(){
			if ( PusteblumePrefs.Instance.GlobalHSEnabled)
			{
				PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
				PlayGamesPlatform.Activate ();
				StartCoroutine (SocialConnection ());
			}
		}
		
		IEnumerator SocialConnection(){
			yield return new WaitForSeconds (0.5f);
			// The sign-in result is not used.
			Social.localUser.Authenticate ((bool success) => {
				return;
			});
		}
		
		/// <summary>
		/// Each scene load triggers Resources.UnloadUnusedAssets.
		/// </summary>
		private void OnEnable()
		{
				SceneManager.sceneLoaded += SceneLoaded;
		}

		private void OnDisable ()
		{
				SceneManager.sceneLoaded -= SceneLoaded;
		}
		
		/// <summary>
		/// Locks the app to landscape auto-rotation and 30 fps.
		/// </summary>
		private void Start ()
		{
			if (Screen.sleepTimeout != SleepTimeout.SystemSetting)
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
			}
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.orientation = ScreenOrientation.AutoRotation;
			Application.targetFrameRate = 30;
		}

		public void StartStory(bool onlyEbook = false)
		{
			if (eBookCoroutine == null)
			{
				eBookCoroutine = StartCoroutine(StartEbook(onlyEbook));
			}
		}

		public void StartEndlessFlyer()
		{
			if (flyerCoroutine == null)
			{
				flyerCoroutine = StartCoroutine(StartFlyer());
			}
		}

		void SceneLoaded(Scene scene, LoadSceneMode mode)
		{
			Resources.UnloadUnusedAssets();
		}


		// Global Highscore
		internal void GlobalLeaderboard(bool tryconnect)
		{
			// When not signed in and tryconnect is set, signs in and on success calls itself once
			// with false, so a failed sign-in is not retried in a loop.
			if(Social.localUser.authenticated) { // Platform-specific leaderboard UI.
				((PlayGamesPlatform)Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
			} else if(tryconnect){ // If account not connected, attempt to login again
				Social.localUser.Authenticate ((bool success) => {
					if (success) {
						GlobalLeaderboard(false);
					}
					return;
				});
			}
		}

		private void Update()
		{
		}
		
		/// <summary>
		/// Losing focus is handled the same as the app being paused.
		/// </summary>
		private void OnApplicationFocus(bool focus)
		{
			if (!focus)
			{
				OnApplicationPause(true);
			}
		}
		
		private void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				// Pauses the story UI only while no StartMenuAudio object exists.
				if (StoryUIController.Instance != null && !FindObjectOfType<StartMenuAudio>())
				{
					StoryUIController.Instance.PausePressed();
				}
			}
		}
}
