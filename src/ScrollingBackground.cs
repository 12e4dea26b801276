/*
 * Scrolls two copies of a background sprite leftwards side by side and wraps them, forming an
 * endless strip. SetBackground builds the pair from GamePlayMain's background and resets speed to
 * zero; Update then eases speed toward one of two targets and moves both copies each frame unless
 * the game is paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollingBackground : MonoBehaviour
{
	public float m_scrollSpeed;
	
	private GameObject m_backgroundPeace;
	private float m_backgroundSizeX;
	private List<GameObject> m_backgrounds = new List<GameObject>();
	private static ScrollingBackground _instance;
	private float m_positionX = 10;
	private bool m_fastBackgroundSpeed;

	public static ScrollingBackground Instance
	{
		get { return _instance; }
	}
		
	public bool SetBackground(bool fastBackgroundSpeed)
	{
		m_fastBackgroundSpeed = fastBackgroundSpeed;

		GamePlayMain gamePlayMain = GamePlayMain.Instance;

		m_backgroundPeace = Instantiate(gamePlayMain.GetBackground());
		SpriteRenderer sr = m_backgroundPeace.GetComponent<SpriteRenderer>();
		if (sr != null)
		{
			// Stored negative so each copy is placed one width to the left of the previous one;
			// 2048 is used if there is no SpriteRenderer.
			m_backgroundSizeX = -sr.bounds.size.x;
		}
		else
		{
			m_backgroundSizeX = -2048;
		}
		
		Debugging.Info("Set Background");
		
		m_positionX = -1 * m_backgroundSizeX;
		// Old copies are destroyed so repeated calls keep exactly two.
		foreach(GameObject obj in m_backgrounds)
		{
			Destroy(obj);
		}
		
		m_backgrounds.Clear();
		m_backgrounds.Add(m_backgroundPeace);
		m_backgrounds.Add(Instantiate(m_backgroundPeace));
		
		foreach (GameObject obj in m_backgrounds)
		{
			obj.transform.parent = transform;
		}
		SetBackgroundPosition();
		m_scrollSpeed = 0f;
		return true;
	}

	private void SetBackgroundPosition()
	{
		float temppositionX = 0;
		if (m_backgrounds != null)
		{
			foreach (GameObject obj in m_backgrounds)
			{
				obj.transform.position = new Vector3(temppositionX + m_positionX, 0, 0);
				temppositionX += m_backgroundSizeX;
			}
		}
	}

	private void Awake()
	{
		if (_instance != null)
		{
			Debugging.Error("ScrollingBackground is a singleton");
		}
		_instance = this;
	}
		
	void Start()
	{
		Debugging.Info("Start Background");
	}
	// Update is called once per frame
	void Update()
	{
		if (m_backgrounds.Count == 0)
		{
			return;
		}
		
		if (GamePlayMain.Instance.m_Pause)
		{
			return;
		}
		
		if (m_fastBackgroundSpeed)
		{
			// Speed eases toward its target and is applied per frame, not per second.
			m_scrollSpeed = Mathf.Lerp(m_scrollSpeed, 0.07f, Time.deltaTime * 0.2f);
		}
		else
		{
			m_scrollSpeed = Mathf.Lerp(m_scrollSpeed, 0.035f, Time.deltaTime * 0.2f);
		}
		
		m_positionX -= m_scrollSpeed;
		// Wrap: with width 20 the copies sit at 20 and 0. Once the offset passes 0 it jumps back
		// to 20, putting an identical copy where the other stood, so the jump is not visible.
		if (m_positionX < 0)
		{
			m_positionX = -1 * m_backgroundSizeX;
		}
		SetBackgroundPosition();
	}
}
