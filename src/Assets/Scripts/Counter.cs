/*
 * Tracks the flight score, drives the point bar, counter text and three mills that spin as
 * progress grows, and ends or advances the level when the target is reached. AddPoint and SubPoint
 * change the score and refresh the UI. Reaching m_maxPoints either opens a new 100-point window in
 * endless mode or runs StopGameDelayedCo to finish a story run. The bar and Update both measure
 * progress within the window from m_startPoints to m_maxPoints, which StartNewLevel and
 * ResetCounter set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Counter : MonoBehaviour
{
	#region singleton

	private static Counter _instance;
	
	public static Counter Instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// A second instance only logs an error and still replaces _instance, so the newest Counter
	/// wins.
	/// </summary>
	void Awake()
	{
		if (_instance != null)
		{
			Debugging.Error("Counter is a singleton");
		}
		_instance = this;
	}

	#endregion
	
	[SerializeField]
	private Text m_counterText;
	
	[SerializeField]
	private GameObject m_flowerCount;
	
	[SerializeField]
	private Image m_pointBar;
	
	[SerializeField]
	private GameObject m_TextPopup;
	
	[SerializeField]
	private GameObject m_positiv;
	
	[SerializeField]
	private GameObject m_anker;
	
	[SerializeField]
	private GameObject firstMill;
	
	[SerializeField]
	private GameObject secondMill;
	
	[SerializeField]
	private GameObject thirdMill;
	
	
	private int m_maxPoints = 100;
	
	private Coroutine StopGameCo;
	
	private bool levelEnded = false;
	
	private int m_points = 0;
	private int m_startPoints = 0;
	
	private const int m_maxPointsConstStory = 100;
	private const int m_maxPointsConstFlyer = 100;
	
	
	public int GetPoints()
	{
		return m_points;
	}

	public void UpdatePointsUI()
	{
		// Progress within the current window, e.g. start 100, max 200, points 150 gives a fill of
		// 0.5.
		m_pointBar.fillAmount = (float)(m_points - m_startPoints) / (float)(m_maxPoints - m_startPoints);
		
		if (Flyer.Instance.Endless)
		{
			m_counterText.text = m_points.ToString();
		}
		else
		{
			m_counterText.text = string.Empty;
		}
			
		if (m_flowerCount != null)
		{
			m_flowerCount.SetActive(Flyer.Instance.Endless);
		}
	}
	
	public void LevelEnd(bool forceQuit)
	{
		// Only one stop coroutine runs at a time; StopGameDelayedCo clears StopGameCo when it
		// finishes.
		if(StopGameCo == null)
		{
			StopGameCo = StartCoroutine(StopGameDelayedCo(forceQuit));
		}
	}
	
	public void AddPoint()
	{
		m_points++;
		
		WitchController.Instance.AddPoint();

		// levelEnded makes the target trigger once per level until StartNewLevel or ResetCounter
		// clears it.
		if (m_points >= m_maxPoints && !levelEnded)
		{
			levelEnded = true;
			if (Flyer.Instance.Endless)
			{
				FindObjectOfType<BackgroundController>().InitBackgroundChanges();
				WitchController.Instance.StartTriumph();
				Flyer.Instance.AddLife();
				StartNewLevel();
			}
			else
			{
				WitchController.Instance.canSubLife = false;
				LevelEnd(false);
			}
		}
		
		UpdatePointsUI();
	}
	
	public void SubPoint(int points)
	{
		m_points -= points;
		WitchController.Instance.ResetDandelionCounter();
		// The score never drops below the minimum WitchController reports.
		if (m_points < WitchController.Instance.MinPoints())
		{
			m_points = WitchController.Instance.MinPoints();
		}
		
		UpdatePointsUI();
	}
	
	public IEnumerator StopGameDelayedCo(bool forceQuit)
	{
		// In endless mode without forceQuit, every branch is skipped and the coroutine only clears
		// StopGameCo.
		if(!Flyer.Instance.Endless || forceQuit)
		{
			GamePlayMain.Instance.StopGame();
			Flyer.Instance.FlyerRunning = false;
			yield return null;
		}
		
		if(!Flyer.Instance.Endless)
		{
			WitchController.Instance.PlayEndLevelAnim();
		
			// 5.5 s for the end animation, then the music fade and a 4 s scene fade, with 2 s more
			// before finishing.
			yield return new WaitForSeconds(5.5f);
		
			StartCoroutine( GamePlayMain.Instance.FlyerSongFadeOut() );
			
			if (Flyer.Instance.m_SceneFader != null)
			{
				Flyer.Instance.m_SceneFader.EndScene(4); //4s
			}
			
			yield return new WaitForSeconds(2);
		}
		
		if(!Flyer.Instance.Endless || forceQuit)
		{
			Root.Instance.FlyerFinished();
			
			Flyer.Instance.StopGame();
		}
		
		StopGameCo = null;
	}
	
	public void ResetCounter()
	{
		m_points = 0;
		m_startPoints = 0;
		levelEnded = false;
		
		if (Flyer.Instance.Endless)
		{
			m_maxPoints = m_maxPointsConstFlyer;
		}
		else
		{
			m_maxPoints = m_maxPointsConstStory;
		}
		
		UpdatePointsUI();
	}
	
	public void RemovePoint()
	{
		// Unlike SubPoint, this neither clamps to the minimum nor resets the dandelion counter.
		m_points--;
		UpdatePointsUI();
	}
	
	public void Start()
	{
		UpdatePointsUI();
	}
	
	public void StartNewLevel()
	{
		ResetWheelPos();
		
		levelEnded = false;
		
		if (Flyer.Instance.Endless)
		{
			// For example, finishing at 100 points gives a new window from 100 to 200.
			m_maxPoints = m_points + m_maxPointsConstFlyer;
			m_startPoints = m_points;
		}
		else
		{
			m_maxPoints = m_maxPointsConstStory;
			m_startPoints = 0;
		}
	}
	
	public void ResetWheelPos()
	{
		Vector3 euler = new Vector3(0f, -55f, 0f);
	
		firstMill.transform.rotation = Quaternion.Euler(euler);
		secondMill.transform.rotation = Quaternion.Euler(euler);
		thirdMill.transform.rotation = Quaternion.Euler(euler);
	}
	
	void Update()
	{
		float r = Time.deltaTime * 120f;
		
		int visPoints = m_points - m_startPoints;
		int visMax = m_maxPoints - m_startPoints;
		
		// With a 100-point window, mills start spinning at 40, 70 and 95 points, each turning 120
		// degrees per second.
		if(visPoints >= visMax * 0.4f)
			firstMill.transform.Rotate(firstMill.transform.forward, - r, Space.World);
		if(visPoints >= visMax * 0.7f)
			secondMill.transform.Rotate(secondMill.transform.forward, - r, Space.World);
		if(visPoints >= visMax * 0.95f)
			thirdMill.transform.Rotate(thirdMill.transform.forward, - r, Space.World);
	}
}
