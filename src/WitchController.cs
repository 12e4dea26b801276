/*
 * Drives the flying hero each frame: it reads touch swipes and arrow keys to trigger a looping or
 * a slow-down, tilts and moves the hero vertically near x = -2, and makes the camera's zoom and
 * height follow that height. Speed is the base speed times m_speedFactor plus a forward boost.
 * Coroutines for looping, triumph, invulnerability and boost decay change these shared values and
 * the isLooping, m_endLooping and m_invincible flags that Update checks. It also keeps Follower
 * and HeroLife children whose counts come from Counter points and Flyer lives, and exposes itself
 * through the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WitchController : MonoBehaviour {

	[SerializeField]
	private Camera m_mainCamera;
	[SerializeField]
	private Animation m_anim;
    [SerializeField]
    private GameObject m_InviolableVFX;
    [SerializeField]
    private Transform PlayerImage;
    [SerializeField]
    private CircleCollider2D PlayerCol;

    private float m_actTiltAroundZ;

	/// <summary>
	/// Base forward speed. Update copies m_targetSpeed into m_currentSpeed each frame, and AddPoint
	/// moves the target toward a mode-specific maximum.
	/// </summary>
	private float m_targetSpeed = GameConstants.PBCharStartSpeed;
	private float m_currentSpeed = GameConstants.PBCharStartSpeed;
	/// <summary>
	/// Multiplier on the base speed: 0.5 during a looping or slow-down swipe, brought back to 1 by
	/// ResetSpeed or EndLoopingCo.
	/// </summary>
	private float m_speedFactor = 1f;

	public bool canSubLife = true;
	/// <summary>
	/// -1 means no streak is running. ResetInvulnerability waits while this is 0 or greater, so a
	/// non-negative value holds invulnerability past its timer.
	/// </summary>
	internal int inStreak = -1;

	/// <summary>
	/// Set by Boost and decayed to zero by BoostStop. upwardsBoost is added to the height each
	/// frame, and forwardsBoost is added to CurrentSpeed.
	/// </summary>
	private float upwardsBoost = 0f;
	private float forwardsBoost = 0f;
	/// <summary>
	/// Example: base 4, factor 0.5 and forward boost 1 give 4 * 0.5 + 1 = 3.
	/// </summary>
	public float CurrentSpeed{ get{ return m_currentSpeed * m_speedFactor + forwardsBoost; }}
	public float SpeedFactor{get{return m_speedFactor; } }
	public float HalvedSpeed{ get{ return m_currentSpeed * 0.5f; }}
	public bool Invincible{ get{ return m_invincible; } set{ m_invincible = value;} }

	public static WitchController Instance{ get{ return _instance;} }

	private List<Follower> m_followers = new List<Follower> ();
    /// <summary>
    /// Points per follower. ResetDandelionCounter sets it to m_CountForDandlionStory in story mode
    /// and to int.MaxValue in endless mode, where points / int.MaxValue yields zero followers.
    /// </summary>
    private int m_CountForDandlion = 10;
    [SerializeField]
    private int m_CountForDandlionStory = 10;
    [SerializeField]
    private int m_CountForDandlionEndless = 50;
    [SerializeField]
	private Follower m_followerPrefab;
	[SerializeField]
	internal WitchCollider m_witchCollider;

    /// <summary>
    /// True while a swipe looping plays. Update then returns before moving the hero, so the
    /// animation owns the motion.
    /// </summary>
    private bool isLooping = false;

	/// <summary>
	/// Life count seen on the previous frame, so Update rebuilds life icons and followers only when
	/// Flyer's count changes.
	/// </summary>
	private int lastFrameLifes = 1;
	private List<HeroLife> m_lifes = new List<HeroLife> ();
	[SerializeField]
	private HeroLife m_lifePrefab;

	private bool m_invincible = false;

    [SerializeField]
    public bool scaling = false;

    private static WitchController _instance;
	private float m_xOffset;
	private float m_yOffset;
	private float m_yHillEffect;

	/// <summary>
	/// Touch start and end times. A swipe counts only if it lasts under maxTime seconds.
	/// </summary>
	private float startTime;
	private float endTime;
	private float maxTime = .5f;

	/// <summary>
	/// The swipe length in screen pixels must exceed minSwipeDist.
	/// </summary>
	private float swipeDistance;
	private float swipeTime;
	private float minSwipeDist = 200f;
	private Vector2 startPos;
	private Vector2 endPos;

	private void Awake()
	{
		// A second instance logs an error but still replaces the static reference, so Instance
		// points at the most recently awoken controller.
		if ( _instance != null )
		{
			Debugging.Error ( "WitchController is a singleton" );
		}

		_instance = this;

		// Mobile players start from a separate speed constant.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			m_targetSpeed = GameConstants.PBCharIOSStartSpeed;
			m_currentSpeed = GameConstants.PBCharIOSStartSpeed;
		}
	}

	/// <summary>
	/// Linear in height. Update uses 5 + 33 * ZoomValue(y), which simplifies to 5 + (y + 4) / 5. So
	/// y = -4 gives size 5 and y = -0.5 gives 5.7, the value ResetPosition sets.
	/// </summary>
	float ZoomValue( float y )
	{
		return 400 * (y + 4f)/ 66000;
	}

	private void Update()
	{
        // While the story UI is paused nothing below runs, including input, follower updates and
        // movement.
        if (StoryUIController.Instance.m_pauseMode) {
            return;
        }

		if(Flyer.Instance.Endless)
		{
			// In endless mode, life icons are rebuilt before followers, because follower x offsets
			// depend on the current life count.
			if(lastFrameLifes != Flyer.Instance.curLifes)
			{
				UpdateLifeCount();
				ResetFollowerPositions();
				lastFrameLifes = Flyer.Instance.curLifes;
			}
		}

		// Only the first touch is tracked: Began records the start time and position, and Ended
		// measures the swipe.
		if(Input.touchCount > 0)
		{
			Touch myTouch = Input.GetTouch(0);
			if(myTouch.phase == TouchPhase.Began)
			{
				startTime = Time.time;
				startPos = myTouch.position;
			}

			else if(myTouch.phase == TouchPhase.Ended)
			{
				endTime = Time.time;
				endPos = myTouch.position;

				swipeDistance = (endPos - startPos).magnitude;
				swipeTime = endTime - startTime;

				// Example: a touch moving 250 px right in 0.3 s passes (0.3 < 0.5 and 250 > 200),
				// so SwipeFunc runs.
				if(swipeTime < maxTime && swipeDistance > minSwipeDist)
				{
					SwipeFunc();
				}
			}
		}

        // Keyboard version of the swipes, ignored during the triumph clip. The right arrow starts
        // a looping: played fresh when idle, blended in otherwise, and not restarted if a looping
        // already runs. The left arrow halves speed for about 2.5 s unless a slow looping plays.
        if(!m_anim.IsPlaying("Hero_Triumph"))
        {
    	    if (Input.GetKeyDown(KeyCode.RightArrow)) {
    	        if (!m_anim.isPlaying) {
                    m_anim.Play("Hero_Looping_Swipe");
                }
                else if (!m_anim.IsPlaying("Hero_Looping_Swipe") && !m_anim.IsPlaying("Hero_Looping_SwipeSlow")) {
                    m_anim.Blend("Hero_Looping_Swipe");
                }
    	        StartCoroutine(LoopingInputBlocker(false));
    	    }
    	    else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
    	        if(!m_anim.IsPlaying("Hero_Looping_SwipeSlow"))
                {
    				m_speedFactor = 0.5f;
      	    		StartCoroutine(ResetSpeed());
    			}    
                
            }
        }

		// Followers are positioned before the looping and pause checks below, so they keep
		// following the animated hero even while movement is skipped.
		UpdateFollowerPos();


		m_currentSpeed = Mathf.Lerp (m_currentSpeed, m_targetSpeed, 1f);


		// Target tilt: holding the mouse or a touch climbs, with a separate angle above
		// PBCharMaxPosY, and releasing tilts down to -30 degrees.
		float m_angleToSet = 0f;

		//Increase gravity in dependence of actual height
		float m_yHeight = transform.position.y;
		if( Input.GetMouseButton( 0 ) || Input.touchCount > 0 )
		{
			GamePlayMain.Instance.FirstTouch = true;
			if( m_yHeight > GameConstants.PBCharMaxPosY )
			{
				m_angleToSet = GameConstants.PBCharAngleMaxAtHighest;
			}
			else
				m_angleToSet = GameConstants.PBCharAngleMax;
		}
		else
		{
			m_angleToSet = -30f;
		}

		// During a swipe looping or the end-of-level looping the animation controls the transform,
		// so position, tilt and camera are left alone.
		if (m_endLooping || isLooping) {
			return;
		}

		// While paused, the hero drifts at x = -2 toward a target. Once within 0.9 units, the
		// target flips between y about 0.5 and about -1.5 (each jittered by up to 0.1), giving a
		// slow bob. The lerp rate is also jittered.
		if(GamePlayMain.Instance.IsPause())
		{
			if(Vector3.Distance(transform.position, m_pauseTargetPos) < 0.9f)
			{
				if(m_pauseTargetPos.y < 0)
					m_pauseTargetPos = new Vector3(-2f, 0.5f + Random.Range(-0.1f, 0.1f), 0f);
				else
					m_pauseTargetPos = new Vector3(-2f, -1.5f + Random.Range(-0.1f, 0.1f), 0f);
			}

			transform.position = Vector3.Lerp(transform.position, m_pauseTargetPos, Time.deltaTime * (0.3f + Random.Range(-0.03f, 0.03f)));
			return;
		}


		// Tilt eases toward the target angle at rate 3 per second, then the rotation slerps toward
		// it for a second level of smoothing.
		m_actTiltAroundZ = Mathf.Lerp (m_actTiltAroundZ, m_angleToSet, Time.deltaTime * 3f);

		Quaternion newRot = Quaternion.Euler (0, 0, m_actTiltAroundZ);


		transform.rotation = Quaternion.Slerp (transform.rotation, newRot, Time.deltaTime * GameConstants.PBCharAngleSmooth);

		// Vertical step for this frame, scaled by CurrentSpeed so faster flight climbs and falls
		// faster; descents are made 20 percent steeper.
		float adder = Mathf.Sin (transform.rotation.z) * CurrentSpeed * GameConstants.PBCharSpeedFactor;

		if (adder < 0f) {
			adder *= 1.2f;
		}

		// m_yOffset eases toward the hill effect set by EnterHill and is added to the height every
		// frame, so a hill keeps pushing the hero while it lasts.
		m_xOffset = Mathf.Lerp (m_xOffset, 0f, Time.deltaTime * 0.5f);
		m_yOffset = Mathf.Lerp (m_yOffset, m_yHillEffect, Time.deltaTime * 2f);

		// Upwards boost adds its full value when falling but only a third when climbing. Example:
		// a boost of 0.3 adds 0.1 per frame while adder is positive.
		float boostOffsetWeigth = (adder > 0f) ? upwardsBoost / 3f : upwardsBoost;
		transform.position = new Vector3 (-2f + m_xOffset, transform.position.y + adder + m_yOffset + boostOffsetWeigth, transform.position.z);

		m_yHeight = transform.position.y;

		// The camera follows the unclamped height computed above; the clamp below only adjusts the
		// hero.
		m_mainCamera.orthographicSize = 5f + 33f * ZoomValue( m_yHeight );
		m_mainCamera.transform.position = new Vector3 (m_mainCamera.transform.position.x, CameraYPos( m_yHeight ), m_mainCamera.transform.position.z);

		// Above the ceiling the height eases back at rate 10 per second instead of snapping; below
		// the floor it is clamped hard.
		if( m_yHeight > GameConstants.PBCharMaxPosY )
		{
            m_yHeight = Mathf.Lerp(m_yHeight, GameConstants.PBCharMaxPosY, Time.deltaTime * 10f);
        }

		if( m_yHeight < GameConstants.PBCharMinPosY )
		{
			m_yHeight = GameConstants.PBCharMinPosY;
		}

		transform.position = new Vector3 (transform.position.x, m_yHeight, transform.position.z);
	}

	/// <summary>
	/// Linear map of hero height onto camera height: yFakMax = 2.3 / 12.72 (about 0.181) and
	/// yAddMax is about -1.215. So y = -6 gives -2.3, y = 6.72 gives 0, and y = -0.5 gives about
	/// -1.3, matching ResetPosition.
	/// </summary>
	float CameraYPos( float y )
	{
		float camMax = 6.72f; //max restriction level
		float yMax = -6f;
		float camMin = 0;
		float yMin = -2.3f;
		float yFakMax = -yMin / (-yMax + camMax);
		float yAddMax = camMin - (camMax * yFakMax);

		return (yFakMax * y + yAddMax);
	}
		

	/// <summary>
	/// Acts only on mostly horizontal swipes. Left swipes halve speed like the left arrow, and
	/// right swipes start a looping like the right arrow, with the same play-or-blend rule.
	/// </summary>
	void SwipeFunc()
	{
		Vector2 distance = endPos - startPos;
		if (Mathf.Abs(distance.x) > Mathf.Abs(distance.y)) 
		{
            if (!m_anim.IsPlaying("Hero_Triumph"))
            {
    			if (endPos.x < startPos.x) 
    			{
                    if(!m_anim.IsPlaying("Hero_Looping_SwipeSlow"))
                    {
    		      	    m_speedFactor = 0.5f;
    		      	    StartCoroutine(ResetSpeed());
    		      	}
    			}else if (endPos.x > startPos.x) 
    			{
                    if (!m_anim.isPlaying) {
                        m_anim.Play("Hero_Looping_Swipe");
                    }
                    else if (!m_anim.IsPlaying("Hero_Looping_Swipe") && !m_anim.IsPlaying("Hero_Looping_SwipeSlow")) {
                        m_anim.Blend("Hero_Looping_Swipe");
                    }
                    StartCoroutine(LoopingInputBlocker(false));
    			}
            }
		}
	}

    public bool isInSlowLooping() {
        return m_anim.IsPlaying("Hero_Looping_SwipeSlow");
    }

    /// <summary>
    /// After 2.5 s, unless a slow looping is playing, the factor climbs by 3 per second. From 0.5
    /// that takes about 1/6 s, and then it is pinned to exactly 1.
    /// </summary>
    IEnumerator ResetSpeed()
    {
        yield return new WaitForSeconds(2.5f);
        if (!m_anim.IsPlaying("Hero_Looping_SwipeSlow")) {
            while (m_speedFactor < 1f)
            {
                m_speedFactor += Time.deltaTime * 3f;
                yield return new WaitForEndOfFrame();
            }
            m_speedFactor = 1f;
        }
    }

	/// <summary>
	/// Plays the looping sound, halves speed and sets isLooping so Update stops moving the hero. It
	/// then waits frame by frame until both looping clips have stopped and hands off to LoopingEnd.
	/// </summary>
	IEnumerator LoopingInputBlocker (bool isSlow) {
        SoundManager.Instance.PlaySound(SoundManager.SoundType.looping);
		m_speedFactor = 0.5f;
        isLooping = true;
        while (m_anim.IsPlaying ("Hero_Looping_Swipe") || m_anim.IsPlaying ("Hero_Looping_SwipeSlow")) {
			yield return new WaitForEndOfFrame ();
		}
        LoopingEnd();
	}

    /// <summary>
    /// Guarded by loopingEndCo, so repeated calls during one recovery start only one EndLoopingCo.
    /// </summary>
    public void LoopingEnd() {
        if (loopingEndCo == null) {
            loopingEndCo = StartCoroutine(EndLoopingCo());
        }
    }
    Coroutine loopingEndCo;

    /// <summary>
    /// Clears isLooping at once so movement resumes, then ramps the speed factor back to 1 at 3 per
    /// second.
    /// </summary>
    IEnumerator EndLoopingCo() {     
        isLooping = false;
        while (m_speedFactor < 1f) {
            m_speedFactor += Time.deltaTime * 3f;
            yield return new WaitForEndOfFrame();
        }
        m_speedFactor = 1f;
        loopingEndCo = null;
    }

    Coroutine triumphCo = null;

    /// <summary>
    /// The handle keeps a second call from starting another triumph while one runs.
    /// </summary>
    public void StartTriumph() {
        if (triumphCo == null) {
            triumphCo = StartCoroutine(TriumphAnim());
        }
    }

    /// <summary>
    /// Waits for any looping to finish, then makes the hero invincible for the triumph. If an
    /// invulnerability clip is playing, the no-scale variant is blended in alongside it instead of
    /// played. Afterwards invincibility is cleared only when no invulnerability clip is still
    /// playing.
    /// </summary>
    IEnumerator TriumphAnim () {
        while (m_anim.IsPlaying("Hero_Looping_Swipe") || m_anim.IsPlaying("Hero_Looping_SwipeSlow")) {
			yield return null;
		}

        m_invincible = true;
            
        if(m_anim.IsPlaying("Hero_StopInvulnerable") || m_anim.IsPlaying("Hero_Invulnerable"))
        {
            m_anim.Blend("Hero_Triumph_NoScale");
        }
        else
        {
            m_anim.Play("Hero_Triumph");
        }

        while(m_anim.IsPlaying("Hero_Triumph") || m_anim.IsPlaying("Hero_Triumph_NoScale"))
        {
            yield return null;
        }

        triumphCo = null;

        if(!m_anim.IsPlaying("Hero_StopInvulnerable") && !m_anim.IsPlaying("Hero_Invulnerable"))
        {
          m_invincible = false;
        }
    }

    /// <summary>
    /// Ignored during the end-of-level looping or the triumph. A running timer is stopped first, so
    /// a new call restarts the countdown instead of letting the older one end invulnerability
    /// early. A pending stop clip is cancelled before the invulnerable clip plays or blends.
    /// </summary>
    public void StartInvulnerable(float time, bool scaleSize) {
        if (m_endLooping || m_anim.IsPlaying("Hero_Triumph")) {
            return;
        }
        if (invulnerabilityCo != null) {
            StopCoroutine(invulnerabilityCo);
        }

        if(m_anim.IsPlaying("Hero_StopInvulnerable"))
        {
            m_anim.Stop("Hero_StopInvulnerable");
        }

        if (!m_anim.isPlaying) {
            m_anim.Play("Hero_Invulnerable");
        }
        else {
            m_anim.Blend("Hero_Invulnerable");
        }

        m_invincible = true;
        invulnerabilityCo = StartCoroutine(ResetInvulnerability(time, scaleSize));
    }
    Coroutine invulnerabilityCo;

    /// <summary>
    /// Four seconds of invulnerability with the grow-and-shrink scaling.
    /// </summary>
    public void PlayPerfectStreak() {
        StartInvulnerable(4f, true);
    }

    IEnumerator ResetInvulnerability(float time, bool scaleSize) {

        // Scaling path: wait for the success sound, then grow the image to 1.4 and the collider to
        // 1.2 at 2 units per second, then settle to 1.2 and 1. Each stage ends by writing exact
        // values, since the per-frame steps overshoot.
        if(scaleSize) {

        while(SoundManager.Instance.isPlayingSuccess) //wait until success deactivates
        {
            yield return null;
        }

        // sound
        SoundManager.Instance.InvulnerabilitySound(SoundManager.InvulnerabilityType.start);

            scaling = true;
            while (PlayerImage.localScale.x < 1.4f)
            {
                Vector3 ImgScale = PlayerImage.localScale;
                ImgScale.x += Time.deltaTime * 2;
                ImgScale.y += Time.deltaTime * 2;
                PlayerImage.localScale = ImgScale;
                if (PlayerCol.radius + Time.deltaTime * 2 < 1.2f)
                {
                    PlayerCol.radius += Time.deltaTime * 2;
                }
                else
                {
                    PlayerCol.radius = 1.2f;
                }
                yield return null;
            }
            PlayerImage.localScale = new Vector3(1.4f, 1.4f, 0);
            PlayerCol.radius = 1.2f;
            while (PlayerImage.localScale.x > 1.2f)
            {
                Vector3 ImgScale = PlayerImage.localScale;
                ImgScale.x -= Time.deltaTime * 3;
                ImgScale.y -= Time.deltaTime * 3;
                PlayerImage.localScale = ImgScale;
                if (PlayerCol.radius - Time.deltaTime * 3 > 1f)
                {
                    PlayerCol.radius -= Time.deltaTime * 3;
                }
                else
                {
                    PlayerCol.radius = 1f;
                }
                yield return null;
            }
            PlayerImage.localScale = new Vector3(1.2f, 1.2f, 0);
            PlayerCol.radius = 1f;
        }

        // sound
        if(scaleSize)
            SoundManager.Instance.InvulnerabilitySound(SoundManager.InvulnerabilityType.loop);

        // The timer runs after the scaling, and the end then waits further while a streak is
        // active (inStreak >= 0).
        yield return new WaitForSeconds(time);

        while(inStreak >= 0)
        {
            yield return null;
        }
        
        // The stop clip is skipped during the end-of-level looping so it does not interrupt
        // Hero_Looping_Big.
        if(!m_endLooping) {
            if (m_anim.IsPlaying("Hero_Invulnerable"))
            {
                m_anim.Stop("Hero_Invulnerable");
            }

            if (!m_anim.isPlaying)
            {
                m_anim.Play("Hero_StopInvulnerable");
            }
            else {
                m_anim.Blend("Hero_StopInvulnerable");
            }
        }

        
        //sound
        if(scaleSize)
            SoundManager.Instance.InvulnerabilitySound(SoundManager.InvulnerabilityType.end);
        

        // Shrink to 0.4 (collider 0.35) at 3 per second, then grow back to 0.6 (collider 0.5) at 4
        // per second. These are the same resting values ChangeLevel restores.
        if(scaleSize) {
            while (PlayerImage.localScale.x > 0.4f)
            {
                Vector3 ImgScale = PlayerImage.localScale;
                ImgScale.x -= Time.deltaTime * 3;
                ImgScale.y -= Time.deltaTime * 3;
                PlayerImage.localScale = ImgScale;
                if (PlayerCol.radius - Time.deltaTime * 3 > 0.35f)
                {
                    PlayerCol.radius -= Time.deltaTime * 3;
                }
                else
                {
                    PlayerCol.radius = 0.35f;
                }
                yield return null;
            }
            PlayerImage.localScale = new Vector3(0.4f, 0.4f, 0);
            PlayerCol.radius = 0.35f;
            while (PlayerImage.localScale.x < 0.6f)
            {
                Vector3 ImgScale = PlayerImage.localScale;
                ImgScale.x += Time.deltaTime * 4;
                ImgScale.y += Time.deltaTime * 4;
                PlayerImage.localScale = ImgScale;
                if (PlayerCol.radius + Time.deltaTime * 4 < 0.5f)
                {
                    PlayerCol.radius += Time.deltaTime * 4;
                }
                else
                {
                    PlayerCol.radius = 0.5f;
                }
                yield return null;
            }
            PlayerImage.localScale = new Vector3(0.6f, 0.6f, 0);
            PlayerCol.radius = 0.5f;
            scaling = false;
        }
        
        // Clearing the handle tells StartInvulnerable that no timer is running.
        m_invincible = false;
        invulnerabilityCo = null;
    }

	/// <summary>
	/// Followers leave the list at once, but their objects are destroyed 0.1 s later.
	/// </summary>
	public void ResetFollowers()
	{
		ResetDandelionCounter ();
		foreach( Follower f in m_followers )
		{
			Object.Destroy( f.gameObject, 0.1f );
		}

		m_followers.Clear ();
	}

	/// <summary>
	/// Plays the reset clip and clears the looping state. It then puts the hero at (-2, -0.5) with
	/// the camera at size 5.7 and height -1.3, the values Update's formulas give for that height.
	/// </summary>
	public void ResetPosition()
	{
		PlayResetAnim ();
		m_endLooping = false;
		m_speedFactor = 1f;
        isLooping = false;
        transform.position = new Vector3 (-2f, -0.5f, transform.position.z);
		m_mainCamera.orthographicSize = 5.7f;
		m_mainCamera.transform.position = new Vector3 (m_mainCamera.transform.position.x, -1.3f, m_mainCamera.transform.position.z);
	}
	public void SetStartSpeed(float startSpeed)
	{
		m_targetSpeed = startSpeed;
		m_currentSpeed = startSpeed;
	}

	/// <summary>
	/// Restores the resting size and ends any invulnerability almost at once through a short,
	/// non-scaling ResetInvulnerability run.
	/// </summary>
	public void ChangeLevel()
	{
        m_endLooping = false;
		ResetDandelionCounter ();
        if (PlayerImage.localScale.x != 0.6f)
        {
            PlayerImage.localScale = new Vector3(0.6f, 0.6f, 0);
            PlayerCol.radius = 0.5f;
        }
        StartCoroutine(ResetInvulnerability(0.01f, false));
	}

	public void ResetDandelionCounter()
	{
		if( Flyer.Instance.Endless )
		{
			m_CountForDandlion = int.MaxValue;
		}
		else
		{
			m_CountForDandlion = m_CountForDandlionStory;
		}
	}

	public int MinPoints()
	{
		return 0;
	}

	/// <summary>
	/// Followers line up 0.5 units apart from -1, with up to 0.05 jitter. In endless mode they
	/// shift right by 0.6 per extra life so they sit after the life icons. Example: the third
	/// follower (Count 2) with 3 lives gets about -1 + 1 + 1.2 = 1.2.
	/// </summary>
	private void AddOneFollower()
	{
		float xOffset = -1f + 0.5f * m_followers.Count + Random.Range( -0.05f, 0.05f );
		if( Flyer.Instance.Endless )
		{
			xOffset += 0.6f * (Flyer.Instance.curLifes - 1);
		}
		// Spawns 10 units below the hero; its y is then driven through SetNewY in
		// UpdateFollowerPos.
		float yOffset = -10f;
		Follower follower = Instantiate<Follower>( m_followerPrefab );
		follower.m_HeroXOffset = transform.position.x - xOffset;
		follower.transform.parent = transform;
		follower.transform.position = new Vector3 (transform.position.x + xOffset, transform.position.y + yOffset, -2f);
		// After parenting, z is forced to -2 in local space as well.
		follower.transform.localPosition = new Vector3 (follower.transform.localPosition.x, follower.transform.localPosition.y, -2f);
		m_followers.Add( follower );
		ChangeDandelionState ();
	}

	/// <summary>
	/// Rebuilds the icons from scratch: curLifes - 1 icons, 0.6 apart from -1. So 3 lives give
	/// icons at x offsets -1 and -0.4, and 1 life or fewer gives none.
	/// </summary>
	private void UpdateLifeCount()
	{
		foreach( HeroLife h in m_lifes )
		{
			Object.Destroy( h.gameObject );
		}

		m_lifes.Clear ();

		for( int i = 1; i < Flyer.Instance.curLifes; i++ )
		{
			float xOffset = -1f + 0.6f * (i - 1);
			float yOffset = -10f;
			HeroLife life = Instantiate<HeroLife>( m_lifePrefab );
			life.m_HeroXOffset = transform.position.x - xOffset;
			life.transform.parent = transform;
			life.transform.position = new Vector3 (transform.position.x + xOffset, transform.position.y + yOffset, -2f);
			life.transform.localPosition = new Vector3 (life.transform.localPosition.x, life.transform.localPosition.y, -2f);
			m_lifes.Add( life );
		}
	}

	/// <summary>
	/// Destroys and recreates the same number of followers so their offsets reflect the current
	/// life count.
	/// </summary>
	private void ResetFollowerPositions()
	{
		int followerCount = m_followers.Count;
		foreach( Follower f in m_followers )
		{
			Object.Destroy( f.gameObject );
		}

		m_followers.Clear ();

		for( int i = 0; i < followerCount; i++ )
		{
			float xOffset = -1f + 0.5f * m_followers.Count + Random.Range( -0.05f, 0.05f );
			if( Flyer.Instance.Endless )
			{
				xOffset += 0.5f * (Flyer.Instance.curLifes - 1);
			}
			float yOffset = -10f;
			Follower follower = Instantiate<Follower>( m_followerPrefab );
			follower.m_HeroXOffset = transform.position.x - xOffset;
			follower.transform.parent = transform;
			follower.transform.position = new Vector3 (transform.position.x + xOffset, transform.position.y + yOffset, -2f);
			follower.transform.localPosition = new Vector3 (follower.transform.localPosition.x, follower.transform.localPosition.y, -2f);
			m_followers.Add( follower );
			ChangeDandelionState ();
		}
	}

	/// <summary>
	/// Removes the newest follower: the list shrinks immediately, while the object is destroyed 0.1
	/// s later.
	/// </summary>
	private void DestroyFollower()
	{
		if( m_followers.Count > 0 )
		{
			Object.Destroy( m_followers[m_followers.Count - 1].gameObject, 0.1f );
			m_followers.Remove( m_followers[m_followers.Count - 1] );
		}
	}

	/// <summary>
	/// Brings the follower count to points / m_CountForDandlion (integer division), one step at a
	/// time. Example: 37 points at 10 per follower gives 3. The loop runs only while fewer than 17
	/// followers exist, and it does nothing when no Counter exists.
	/// </summary>
	public void CheckFollowers()
	{
		if( !Counter.Instance )
		{
			return;
		}

		ResetDandelionCounter ();

		while( m_followers.Count < 17 && m_followers.Count != Counter.Instance.GetPoints() / m_CountForDandlion )
		{
			if( m_followers.Count < Counter.Instance.GetPoints() / m_CountForDandlion )
			{
				AddOneFollower ();
			}
			else
			{
				DestroyFollower ();
			}
		}
	}

	/// <summary>
	/// Each collected dandelion adds one point, and the follower count is recomputed.
	/// </summary>
	public void AddDandelion()
	{
		Counter.Instance.AddPoint ();
		CheckFollowers ();
	}

	/// <summary>
	/// Story mode costs one follower's worth of points (m_CountForDandlion) and recomputes. Endless
	/// mode only rebuilds the followers in place.
	/// </summary>
	public void RemoveDandelion()
	{
		if( !Flyer.Instance.Endless )
		{
			Counter.Instance.SubPoint( m_CountForDandlion );
			CheckFollowers ();
		}
		else
		{
			ResetFollowerPositions ();
		}
	}

	public bool ChangeDandelionState()
	{
		if( m_followers.Count > 0 )
		{
			foreach( Follower f in m_followers )
			{
				if( f.IsFirstState() && f.SwitchState() )
				{
					return true;
				}
			}
		}

		return true;
	}

	public bool CheckChangeDandelionState()
	{
		if( m_followers.Count > 0 )
		{
			foreach( Follower f in m_followers )
			{
				if( f.IsFirstState() )
				{
					return true;
				}
			}
		}

		return true;
	}

	public int CountFirstStateFollowers()
	{
		int count = 0;
		if( m_followers.Count > 0 )
		{
			foreach( Follower f in m_followers )
			{
				if( !f.IsFirstState() )
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Each point moves the target speed a fixed fraction toward the mode's maximum, so gains
	/// shrink as speed nears it. Endless mode also lowers Root's spawn rate by a constant each
	/// time.
	/// </summary>
	public void AddPoint()
	{
		if( Flyer.Instance.Endless )
		{
			m_targetSpeed = Mathf.Lerp( m_targetSpeed, GameConstants.PBCharMaxSpeedFlyer, GameConstants.EndlessSpeedUpWithDandelion );
			Root.Instance.SpawnRate -= GameConstants.SpawnRateModifier;
		}
		else
		{
			m_targetSpeed = Mathf.Lerp( m_targetSpeed, GameConstants.PBCharMaxSpeedStory, 0.0003f );
		}
	}

	bool m_endLooping = false;

	/// <summary>
	/// m_endLooping blocks re-entry, Update's movement and StartInvulnerable until ResetPosition,
	/// PlayResetAnim or ChangeLevel clear it. The hero glides toward the origin for up to 1.5 s or
	/// until within 0.2 units, then snaps there before the big looping plays.
	/// </summary>
	IEnumerator DoLooping()
	{
		if (m_endLooping) {
			yield break;
		}

		m_endLooping = true;

		transform.localEulerAngles = Vector3.zero;
		Vector3 targetPos = new Vector3( 0, 0, 0);
		float breakTime = Time.time + 1.5f;
		while (Vector3.Distance (targetPos, transform.position) > 0.2f && Time.time < breakTime) {
			transform.position = Vector3.Lerp (transform.position, targetPos, Time.deltaTime * 2f);
			yield return null;
		}

		transform.position = targetPos;

        if (m_witchCollider) {
            m_witchCollider.PlayPositiFX();
        }

		m_endLooping = true;
		m_anim.Play("Hero_Looping_Big");
	}

	public void PlayEndLevelAnim()
	{
		StartCoroutine (DoLooping ());
	}

	public void PlayResetAnim()
	{
		Debugging.Info ( "Reset animation" );
		m_anim.Play ("Hero_Reset_Position");
		m_endLooping = false;
	}

    // streaks

    Coroutine BoostStopCo = null;
    /// <summary>
    /// New values replace, rather than add to, any running boost, and the stop timer restarts from
    /// the full duration.
    /// </summary>
    public void Boost(float upwards, float forwards, float duration)
    {
        upwardsBoost = upwards;
        forwardsBoost = forwards;

        if(BoostStopCo != null)
        {
            StopCoroutine(BoostStopCo);
        }

        BoostStopCo = StartCoroutine(BoostStop(duration));
    }

    /// <summary>
    /// After the duration, the upwards boost fades at 1 per second and the forwards boost at 10 per
    /// second, each clamped at zero. Example: a forwards boost of 5 reaches zero after 0.5 s.
    /// </summary>
    IEnumerator BoostStop(float duration)
    {
        yield return new WaitForSeconds(duration);
        while (upwardsBoost > 0 || forwardsBoost > 0)
        {
            upwardsBoost -= Time.deltaTime;
            if(upwardsBoost < 0)
            {
                upwardsBoost = 0;
            }
            forwardsBoost -= Time.deltaTime * 10f;
            if(forwardsBoost < 0)
            {
                forwardsBoost = 0;
            }
            yield return null;
        }

        BoostStopCo = null;
    }

    //###### Swipe-Follow-Animation

    void UpdateFollowerPos () {
        Animation charAnim = GetComponentInChildren<Animation>();    //this one is animated (object is child of this object)
        // Each SetNewY call receives the y returned by the previous one, starting from the
        // animated child. This forms a chain in list order: followers first, then life icons.
        float yTarget = charAnim.transform.position.y;
        if (GamePlayMain.Instance.FirstTouch == false || StoryUIController.Instance.m_pauseMode == false) {
            foreach (Follower f in m_followers) {
                yTarget = f.SetNewY (yTarget, charAnim.transform.position.x);
            }
            foreach (HeroLife h in m_lifes) {
                yTarget = h.SetNewY (yTarget, charAnim.transform.position.x);
            }
        }
    }

	/// <summary>
	/// The offset stays in effect until LeaveHill resets it to zero.
	/// </summary>
	public void EnterHill( float hillEffect )
	{
		m_yHillEffect = hillEffect;
	}

	public void LeaveHill()
	{
		m_yHillEffect = 0;
	}

	/// <summary>
	/// First drift target in pause; Update later alternates it between two heights.
	/// </summary>
	Vector3 m_pauseTargetPos = new Vector3(-2f, 0.5f, 0f);
}
