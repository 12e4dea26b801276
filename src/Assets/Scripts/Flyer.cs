/*
 * Switches the flying gameplay on and off and tracks lives in endless mode. StartGame or
 * ChangeLevel activates the gameplay object and camera, plus an event system if the scene has
 * none. ActivateUI then waits for the first touch before showing the game UI and resetting or
 * starting the counter. GoForIt shows the life icons and unpauses a second later. AddLife and
 * SubLife each act at most once per second and change lives only in endless mode. Losing the last
 * life pauses play and audio, hides the story UI and runs the game-over coroutine, while StopGame
 * turns everything off again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Flyer : MonoBehaviour
{
	#region singleton

	private static Flyer _instance;
	
	public static Flyer Instance
	{
		get
		{
			return _instance;
		}
	}

	#endregion
	
	[SerializeField]
	private GameObject m_GamePlayMain;
	[SerializeField]
	private GameObject m_EventSystem;
	[SerializeField]
	private GameObject m_MainCamera;
	[SerializeField]
	private GameObject m_GameUI;

	[SerializeField]
	public SceneFadeInOut m_SceneFader;
	
	[SerializeField]
	private List<GameObject> m_lifeCounter;

	[SerializeField]
	private List<GameObject> m_lifeEmpty;
	
	[SerializeField]
	private int m_MaxLifes = 5;
	
	[SerializeField]
	private int m_StartLifes = 3;
	
	/// <summary>
	/// Holds 3 until ResetLifes copies m_StartLifes.
	/// </summary>
	private int m_curLifes = 3;


	/// <summary>
	/// Starting at -1 makes Time.time minus this at least 1, so the first call always passes the
	/// one-second check.
	/// </summary>
	private float m_lastAddLife = -1;
	private float m_lastSubLife = -1;
	
	
	public bool FlyerRunning = false;
	public bool Endless = false;
	
	public void ResetLifes()
	{
		m_curLifes = m_StartLifes;
	}
	
	public int curLifes
	{
		get 
		{
			return m_curLifes;
		}
	}
	
	public void AddLife()
	{
		// A call within one second of the last accepted call is dropped, so one burst of contact
		// adds or costs at most one life.
		if (Time.time - m_lastAddLife < 1)
		{
			return;
		}
		m_lastAddLife = Time.time;
	
		// Outside endless mode the timestamp still updates but lives and icons stay as they are.
		if(Instance.Endless)
		{
			if (m_curLifes < m_MaxLifes)
			{
				m_curLifes++;
			}
			ShowLifes();
		}
	}
	
	public bool IsGameOver()
	{
		if(Instance.Endless)
		{
			return (m_curLifes <= 0);
		}
		else
		{
			return false;
		}
	}
	
	public void SubLife()
	{
		if (Time.time - m_lastSubLife < 1)
		{
			return;
		}
		m_lastSubLife = Time.time;
		
		if(Instance.Endless)
		{
			if(WitchController.Instance.canSubLife)
			{
				// Started on every counted hit, but the tutorial shows only once because it is
				// marked shown before display.
				StartCoroutine(ShowTutorialLifes());
				if(m_curLifes >= 0)
					m_curLifes--;
				// With 1 life left, the decrement makes 0, IsGameOver turns true and GameOver runs
				// before the icons refresh.
				if(IsGameOver())
					GameOver();
				ShowLifes();
			}
			
		}
	}
	
	public void EndGame()
	{
		// Zero lives make IsGameOver true in endless mode; the level then ends the same way as
		// after a game-over screen.
		m_curLifes = 0;
		Counter.Instance.LevelEnd(true);
		WitchController.Instance.ResetFollowers();
	}
	
	private IEnumerator ShowTutorialLifes()
	{
		yield return new WaitForSeconds(1.5f);
		
		if(PusteblumePrefs.Instance.ShowTutorial(Tutorial.Lifes))
		{
			PusteblumePrefs.Instance.SetTutorialShown(Tutorial.Lifes);
			GamePlayMain.Instance.ShowTutorial(Tutorial.Lifes);
		}
	}
	
	public void ShowLifes()
	{
		if (Instance.Endless)
		{
			int i = 0;
			foreach(GameObject obj in m_lifeCounter)
			{
				obj.SetActive(i < m_curLifes);
				i++;
			}
			
			foreach(GameObject obj in m_lifeEmpty)
			{
				obj.SetActive(true);
			}
		}
		else
		{
			foreach(GameObject obj in m_lifeCounter)
			{
				obj.SetActive(false);
			}
			
			foreach(GameObject obj in m_lifeEmpty)
			{
				obj.SetActive(false);
			}
		}
	}
	
	public void GameOver()
	{
		if(Instance.Endless)
		{
			// Gameplay is paused only while the flyer is running; audio and UI steps run
			// regardless.
			if(FlyerRunning)
				GamePlayMain.Instance.m_Pause = true;
			
			
			PauseAudio.PauseAll(true);

			StoryUIController.Instance.Hide();
			StartCoroutine( GameOverUI.Instance.GameOverCoroutine() );
		}
	}
	
	[System.Obsolete("Highscore is now taken care of in GameOverUI.cs")]
	public IEnumerator GameOverCo()
	{
		bool gameOverFinish = false;
		string name = string.Empty;
		bool highscore = false;
		
		int score = Counter.Instance.GetPoints();
		
		// A result of -1 means the score does not place, so only the plain game-over screen is
		// shown and no name is asked.
		if (PusteblumePrefs.Instance.WillScoreComeInHighScore(score) == -1)
		{
			GameOverUI.Instance.Show((() =>
			{
				gameOverFinish = true;
			}));
		}
		else
		{
			GameOverUI.Instance.ShowHighscore((str) => 
			{ 
				name = str; 
				gameOverFinish = true;
			});
			highscore = true;
		}
		
		// Polls once per frame until the UI callback sets the flag; the score is saved only after
		// that.
		while(!gameOverFinish)
		{
			yield return null;
		}
		
		if(highscore)
		{
			PusteblumePrefs.Instance.AddScore(score, name);
		}
		
		Counter.Instance.LevelEnd(true);
		WitchController.Instance.ResetFollowers();
	}
	
	public Camera GetCamera()
	{
		return m_MainCamera.GetComponent<Camera>();
	}
	
	private IEnumerator SetPauseToFalse()
	{
		yield return new WaitForSeconds(1);
		// Waits frame by frame until the gameplay object carries its component before clearing the
		// pause.
		while (!m_GamePlayMain.GetComponent<GamePlayMain>())
		{
			yield return null;
		}
		m_GamePlayMain.GetComponent<GamePlayMain>().m_Pause = false;
	}

	public void GoForIt()
	{
		ShowLifes();
		StartCoroutine(SetPauseToFalse());
	}
	
	public void StartGame(StoryNode storyNode, bool endless = false)
	{
		Endless = endless;
		
		m_GamePlayMain.SetActive(true);
		FlyerRunning = true;
		m_GamePlayMain.GetComponent<GamePlayMain>().StartGame(storyNode, endless);
		// The own event system is used only when the scene has none, so two never run at once.
		if (!FindObjectOfType<UnityEngine.EventSystems.EventSystem>())
		{
			m_EventSystem.SetActive(true);
		}
		m_MainCamera.SetActive(true);

		// ChangeLevel passes true to start a new level count; a fresh game passes false to reset
		// the counter.
		StartCoroutine(ActivateUI(false));
		
		m_SceneFader.SetToClear();
		
		FindObjectOfType<WitchController>().Invincible = false;
	}
	
	public void ChangeLevel(StoryNode storyNode)
	{
		m_GamePlayMain.SetActive(true);
		FlyerRunning = true;
		m_GamePlayMain.GetComponent<GamePlayMain>().ChangeLevel(storyNode);
		if (!FindObjectOfType<UnityEngine.EventSystems.EventSystem>())
		{
			m_EventSystem.SetActive(true);
		}
		m_MainCamera.SetActive(true);

		StartCoroutine(ActivateUI(true));
		
		m_SceneFader.SetToClear();
		
		FindObjectOfType<WitchController>().Invincible = false;
	}
	
	private IEnumerator ActivateUI(bool start)
	{
		while(!m_GamePlayMain.GetComponent<GamePlayMain>().FirstTouch)
		{
			yield return null;
		}
		m_GameUI.SetActive(true);
		
		if(start)
		{
			Counter.Instance.StartNewLevel();
		}
		else
		{
			Counter.Instance.ResetCounter();
		}
	}
	
	public void StopGame()
	{
		FlyerRunning = false;
		m_GamePlayMain.SetActive(false);
		if(m_EventSystem.activeInHierarchy == true)
		{
			m_EventSystem.SetActive(false);
		}
		
		m_MainCamera.SetActive(false);
		m_GameUI.SetActive(false);
		
		// Endless runs reset followers through EndGame or the game-over flow instead.
		if(!Endless && WitchController.Instance != null)
		{
			WitchController.Instance.ResetFollowers();
		}
	}
	
	public void Awake()
	{
		if (_instance != null)
		{
			Debugging.Error("Flyer is a singleton");
		}
		// A second instance still replaces the first after the error is logged.
		_instance = this;
	}
}
