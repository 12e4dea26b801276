/*
 * Runs one level of a side-scrolling run. StartGame and ChangeLevel reset per-level state from a
 * StoryNode. FixedUpdate then advances m_GamePos by the witch's current speed and spawns an
 * obstacle or a minion whenever that position passes a stored absolute threshold. Obstacles are
 * drawn from the node's objects by cumulative weights that shift after every pick, and are routed
 * to one of three ObstacleLayers. Play advances only while m_Pause is false and m_firstTouch is
 * true. Music crossfades intro, loop and end clips using temporary AudioSources added to this
 * GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamePlayMain : MonoBehaviour
{
    /// <summary>
    /// Spawned obstacles go to one of these three layers according to their Layer, and
    /// DeleteAllObstaclesCo clears all three.
    /// </summary>
    [SerializeField] private ObstacleLayer m_movingLayer;
    [SerializeField] private ObstacleLayer m_foreground;
    [SerializeField] private ObstacleLayer m_midground;
    [SerializeField] private Button m_tutorial1, m_tutorial2;
    /// <summary>
    /// StartGame overwrites this with a Resources.Load result, so the Inspector value is replaced
    /// before any level uses it.
    /// </summary>
    [SerializeField] private GameObject m_dandelion;
    [SerializeField] private ParticleSystem m_blowballsCurtain;
    [SerializeField] private Text m_SpeedUI;
    [SerializeField] private AudioSource m_flyerSong;
    [SerializeField] private AudioSource m_flyerSFX;

    [SerializeField] private AudioClip flyerIntroClip;
    [SerializeField] private AudioClip flyerLoopClip;
    [SerializeField] private AudioClip flyerEndClip;

    public bool m_Pause = false;
    private bool m_changingLevel;
    /// <summary>
    /// Distance travelled in the current level, reset to 0.01 per level and compared against the
    /// two spawn thresholds below.
    /// </summary>
    private float m_GamePos = 0;
    public float GamePos => m_GamePos;
    /// <summary>
    /// Total of all object weights; it is the exclusive upper bound of the spawn roll.
    /// </summary>
    private int m_sumProbability;
    private bool m_firstTouch = false;
    private static GamePlayMain _instance;
    public static GamePlayMain Instance => _instance;
    StoryNode m_storyNode;
    /// <summary>
    /// Both spawn distances are absolute game positions, not gaps; each spawn adds m_GamePos to the
    /// newly computed gap.
    /// </summary>
    float m_DistToSpawnNextObstacle = 110;
    float m_DistToSpawnNextMinion = 8;
    /// <summary>
    /// Kept so that a new level can stop the previous dandelion-line coroutine before starting
    /// another.
    /// </summary>
    Coroutine m_addLine;

    /// <summary>
    /// While true, both spawn branches in FixedUpdate are skipped.
    /// </summary>
    private bool noObstacles = false;

    public GameObject GetBackground()
    {
        if (m_storyNode != null) return m_storyNode.BackgroundPrefab;
        return null;
    }

    public void StartFromPause()
    {
        m_Pause = false;
        m_tutorial1.gameObject.SetActive(false);
        m_tutorial2.gameObject.SetActive(false);
    }
    
    // Use this for initialization
    void Awake()
    {
        // Only logs a duplicate; the newer instance still replaces the stored one.
        if (_instance != null) UnityEngine.Debugging.Error("GamePlayMain is a singleton");
        _instance = this;
    }

    public void  StartGame(StoryNode storyNode, bool endless = false)
    {
        m_dandelion = Resources.Load<GameObject>("Obstacles/11_Dandelion");

        ResetValsOnNewLevel(storyNode);
        m_firstTouch = false;
        if (Counter.Instance != null) Counter.Instance.ResetCounter();
        // The game starts paused, and IsPause also stays true until first touch is set.
        m_Pause = true;

        Flyer.Instance.ResetLifes();
        WitchController.Instance.SetStartSpeed(storyNode.StartSpeed);

        
        // A song supplied by the node plays at once; otherwise the intro-then-loop theme coroutine
        // runs.
        if (storyNode.FlyerSong != null) {
            m_flyerSong.clip = storyNode.FlyerSong;
            m_flyerSong.volume = 1;
            m_flyerSong.Play();
        } else {
            m_flyerSong.Stop();
            StartCoroutine(StartFlyerTheme());
        }

        m_flyerSFX.volume = 1;
    }

    /// <summary>
    /// Plays the intro clip on a temporary source for 15 seconds of scaled time, then crossfades
    /// into the loop clip on m_flyerSong and removes the temporary source.
    /// </summary>
    IEnumerator StartFlyerTheme() {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.volume = 1;
        source.clip = flyerIntroClip;
        source.Play();

        float time = Time.time;
        while (Time.time < time + 15) {
            yield return null;
        }

        m_flyerSong.clip = flyerLoopClip;
        m_flyerSong.volume = 0;
        m_flyerSong.Play();

        // Volume moves by deltaTime each frame, so the crossfade takes about one second; at 60 fps
        // that is about 60 frames of +0.0167.
        while(m_flyerSong.volume < 1) {
            m_flyerSong.volume += Time.deltaTime;
            source.volume -= Time.deltaTime;
            yield return null;
        }

        m_flyerSong.volume = 1;
        source.volume = 0;
        source.Stop();
        Destroy(source);
    }

    public void EndFlyerMusic() {
        StartCoroutine(EndFlyerTheme());
    }

    /// <summary>
    /// Reverse of the intro crossfade: fades the loop out while the end clip fades in, then waits
    /// for the end clip to finish before destroying its source.
    /// </summary>
    IEnumerator EndFlyerTheme() {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.volume = 0;
        source.clip = flyerEndClip;
        source.Play();

        while (m_flyerSong.volume > 0) {
            m_flyerSong.volume -= Time.deltaTime;
            source.volume += Time.deltaTime;
            yield return null;
        }

        m_flyerSong.volume = 0;
        source.volume = 1;
        m_flyerSong.Stop();

        while(source.isPlaying) {
            yield return null;
        }

        source.Stop();
        Destroy(source);
    }

    /// <summary>
    /// Lowers volume by 0.1 every 0.2 seconds, about two seconds in total. It only runs if the
    /// caller starts it as a coroutine.
    /// </summary>
    public IEnumerator FlyerSongFadeOut() {
        float volume = 1;
        while (volume > 0) {
            volume -= .1f;
            yield return new WaitForSeconds(.2f);
            m_flyerSong.volume = volume;
            m_flyerSFX.volume = volume;
        }
        // Forces an exact zero, since repeated float subtraction can leave a small remainder
        // either side of it.
        m_flyerSong.volume = 0;
        m_flyerSFX.volume = 0;
    }

    public void ShowBlowballs() {
        StartCoroutine(ShowBlowballsCo());
    }

    IEnumerator ShowBlowballsCo() {
        m_blowballsCurtain.Play();
        yield return new WaitForSeconds(4);
        m_blowballsCurtain.Stop();
    }

    /// <summary>
    /// The curtain plays for 2 seconds before the level swap and 2 seconds after. m_changingLevel
    /// blocks spawning meanwhile, although FixedUpdate still advances the position.
    /// </summary>
    IEnumerator ShowBlowballsCurtain(StoryNode storyNode)
    {
        m_blowballsCurtain.Play();
        m_Pause = false;
        m_changingLevel = true;
        yield return new WaitForSeconds(2f);
        SetNewLevel(storyNode);
        yield return new WaitForSeconds(2f);
        m_firstTouch = true;
        m_Pause = false;
        m_changingLevel = false;
        m_blowballsCurtain.Stop();
    }

    public void DeleteAllObstacles(float seconds = 1) {
        StartCoroutine(DeleteAllObstaclesCo(seconds));
    }

    /// <summary>
    /// Clears the layers only after the delay, then lets the witch lose lives again.
    /// </summary>
    IEnumerator DeleteAllObstaclesCo(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        m_movingLayer.DeleteAll();
        m_foreground.DeleteAll();
        m_midground.DeleteAll();
        WitchController.Instance.canSubLife = true;
    }
    
    void SetNewLevel(StoryNode storyNode)
    {
        ResetValsOnNewLevel(storyNode);
        WitchController.Instance.ChangeLevel();
        Counter.Instance.UpdatePointsUI();
    }

    /// <summary>
    /// Restores spawn thresholds, applies the node's background and speed settings, restarts the
    /// dandelion line and rebuilds the cumulative weights.
    /// </summary>
    void ResetValsOnNewLevel(StoryNode storyNode)
    {
        m_DistToSpawnNextObstacle = 110;
        if(Flyer.Instance.Endless) {
            // Endless mode allows minions almost immediately (at 8); otherwise the first minion
            // waits until position 200.
            m_DistToSpawnNextMinion = 8;
        } else {
            m_DistToSpawnNextMinion = 200;
        }
        
        m_storyNode = storyNode;
        // Runs as a coroutine with a 1-second delay, so obstacles remain on screen briefly after
        // this returns.
        DeleteAllObstacles();
        
        m_foreground.m_setToBackgroundSpeed = storyNode.SetToBackgroundSpeed;
        m_GamePos = 0.01f;
        if (ScrollingBackground.Instance != null)
        {
            ScrollingBackground.Instance.SetBackground(storyNode.SetToBackgroundSpeed);
        }
        
        if (FindObjectOfType<BackgroundController>()) FindObjectOfType<BackgroundController>().SetBG();
        WitchController.Instance.ResetPosition();
        
        if (m_addLine != null) StopCoroutine(m_addLine);
        m_addLine = StartCoroutine(m_midground.AddLine(m_dandelion, true, storyNode.EasyMode));

        // Each object stores the running total, so weights 3, 5 and 2 give 3, 8 and 10 with a sum
        // of 10.
        m_sumProbability = 0;
        foreach (GamePlayObject obj in m_storyNode.GamePlayObjects)
        {
            m_sumProbability += obj.Probability;
            obj.ProbabilityValue = m_sumProbability;
        }
    }
    
    

    public void ChangeLevel(StoryNode storyNode)
    { 
        m_Pause = false;
        StartCoroutine(ShowBlowballsCurtain(storyNode));
    }

    public void  Pause()
    {
        // Toggles rather than sets, and pauses or resumes all audio to match.
        m_Pause = !m_Pause;
        PauseAudio.PauseAll(m_Pause);
    }

    public void Replay()
    {
        // Restores the device sleep setting before returning to the menu.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SceneManager.LoadScene("Startmenu");
    }

    public bool FirstTouch
    {
        get
        {
            return m_firstTouch;
        }
        set
        {
            m_firstTouch = value;
        }
    }
    
    public void StopGame()
    {
        Instance.DeleteAllObstacles();
        m_firstTouch = false;
    }

    public bool IsPause() {
        // Also counts as paused until first touch, so no position or spawning advances before
        // that.
        return m_Pause || !m_firstTouch;
    }

    public void ShowTutorial(Tutorial tutorial) {
        // Pauses play; StartFromPause clears the flag and hides the two tutorial buttons.
        m_Pause = true;
        TutorialUIController.Instance.Show(tutorial);
    }

    private void FixedUpdate()
    {
        // These UI and follower updates run every fixed step, even while paused.
        if (Counter.Instance) Counter.Instance.UpdatePointsUI();
        if (Flyer.Instance) Flyer.Instance.ShowLifes();
        if (WitchController.Instance) WitchController.Instance.CheckFollowers();

        if (IsPause()) {
            return;
        }
        if(PusteblumePrefs.Instance.ShowTutorial(Tutorial.TouchToFly) && m_GamePos > 100) {
            PusteblumePrefs.Instance.SetTutorialShown(Tutorial.TouchToFly);
            ShowTutorial(Tutorial.TouchToFly);
            // Pushes both spawn thresholds 200 units ahead, so nothing spawns right after this
            // tutorial.
            m_DistToSpawnNextObstacle = m_GamePos + 200;
            m_DistToSpawnNextMinion = m_GamePos + 200;
        }
        // The left-swipe tutorial appears only after the right-swipe one has been shown, and only
        // while the position is between 50 and 100.
        if(!TutorialUIController.Instance.isShowing() && !PusteblumePrefs.Instance.ShowTutorial(Tutorial.RightSwipe) 
            && PusteblumePrefs.Instance.ShowTutorial(Tutorial.LeftSwipe) && m_GamePos < 100 && m_GamePos > 50)
        {
            PusteblumePrefs.Instance.SetTutorialShown(Tutorial.LeftSwipe);
            
            ShowTutorial(Tutorial.LeftSwipe);
        }
        if(!TutorialUIController.Instance.isShowing() && Flyer.Instance && Flyer.Instance.Endless && PusteblumePrefs.Instance.ShowTutorial(Tutorial.Lifes) && m_GamePos > 50) {
            PusteblumePrefs.Instance.SetTutorialShown(Tutorial.Lifes);

            ShowTutorial(Tutorial.Lifes);
        }

        if (m_SpeedUI != null) {
            m_SpeedUI.text = "Speed: " + WitchController.Instance.CurrentSpeed.ToString("F");
        }

        // At speed 15 with a fixed step of 0.02, the position grows by 0.3 per step.
        m_GamePos += Time.fixedDeltaTime * WitchController.Instance.CurrentSpeed;

        if (m_changingLevel)
        {
            return;
        }
        
        if (!noObstacles && m_GamePos >= m_DistToSpawnNextObstacle)
        {
            //### pick a random object
            GamePlayObject objToSpawn = null;
            // The integer overload excludes the upper bound, so the roll is in [0, sum). The first
            // object whose cumulative value exceeds the roll is chosen.
            int randomSpawnValue = Random.Range(0, m_sumProbability);

            foreach (GamePlayObject obj in m_storyNode.GamePlayObjects)
            {
                if (obj.ProbabilityValue > randomSpawnValue)
                {
                    objToSpawn = obj;

                    // The chosen value drops by count-1 and every other value rises by 1. With
                    // values 3, 8, 10, a roll of 1 picks the first and leaves 1, 9, 11, so the
                    // next roll picks the first only on 0.
                    obj.ProbabilityValue -= (m_storyNode.GamePlayObjects.Count - 1);
                    foreach (GamePlayObject objToAdd in m_storyNode.GamePlayObjects)
                    {
                        if (objToAdd != obj)
                            objToAdd.ProbabilityValue++;
                    }
                    break;
                }
            }

            //If we didn't spawn an object so far, spawn one anyway
            if (objToSpawn == null)
                objToSpawn = m_storyNode.GamePlayObjects[m_storyNode.GamePlayObjects.Count - 1];

            // The sprite's world width sets a minimum gap; without a renderer the length stays 0.
            SpriteRenderer spriteRenderer = objToSpawn.GetComponentInChildren<SpriteRenderer>();
            float length = 0;
            if (spriteRenderer != null) {
                length = spriteRenderer.bounds.size.x;
            } else {
                Debugging.Warning("Obstacle " + objToSpawn.name + " has no SpriteRenderer");
            }
            
            // The gap is the base constant plus or minus 1.8, minus (speed-15)/5, but never below
            // 5*length+MinDist. At speed 25 the gap loses 2; a length of 1 with MinDist 3 gives a
            // floor of 8.
            m_DistToSpawnNextObstacle = Mathf.Max(GameConstants.ObstaclesDistBetweenSpawn + Random.Range(-1.8f, 1.8f) - (WitchController.Instance.CurrentSpeed - 15)/5, 5*length+ objToSpawn.MinDist);

            if (Flyer.Instance && Flyer.Instance.Endless) {
                // The division comes after the floor, so in endless mode the gap can fall below
                // 5*length+MinDist.
                m_DistToSpawnNextObstacle = m_DistToSpawnNextObstacle / 1.8f;
            }

            m_DistToSpawnNextObstacle += m_GamePos;

            float difliceDice = Random.Range(0f, 1f);
            // Non-negative objects always spawn, while negative ones spawn only with probability
            // difficalty; the spawn threshold has already advanced either way.
            if (objToSpawn.ObjectClass != ObjectClass.negative || m_storyNode.difficalty > difliceDice)
            {
	            if (objToSpawn.ObjectClass == ObjectClass.negative
	                && PusteblumePrefs.Instance.ShowTutorial(Tutorial.AvoidObstacles))
	            {
		            PusteblumePrefs.Instance.SetTutorialShown(Tutorial.AvoidObstacles);
		            ShowTutorial(Tutorial.AvoidObstacles);	
	            }

	            ObstacleObject obstacle =
                    Instantiate(objToSpawn.gameObject).GetComponent<ObstacleObject>();

	            // Looks through inactive children too, so a disabled BoostTrigger on the prefab
	            // still triggers the tutorial.
	            if (PusteblumePrefs.Instance.ShowTutorial(Tutorial.Boost)
	                && objToSpawn.GetComponentInChildren<BoostTrigger>(true)) {
		            PusteblumePrefs.Instance.SetTutorialShown(Tutorial.Boost);
		            ShowTutorial(Tutorial.Boost);
	            }

                // Any layer other than Moving or Forground goes to the midground.
                if (objToSpawn.Layer == LayerType.Moving) {
                    m_movingLayer.AddObstacle(obstacle, 0, length);
                } else if (objToSpawn.Layer == LayerType.Forground) {
                    m_foreground.AddObstacle(obstacle, 0, length);
                } else {
                    m_midground.AddObstacle(obstacle, 0, length);
                }
                
            } else {
                Debugging.Info("dice2 > difficulty. Did not spawn negative object: " + objToSpawn.name);
            }
        }

        if (!noObstacles && m_storyNode.Minions != null && m_storyNode.Minions.Count > 0 && m_GamePos >= m_DistToSpawnNextMinion)
        {
            
            float rate = m_storyNode.SpwanRateForMinions;
            if (Flyer.Instance && Flyer.Instance.Endless) {
                rate *= Root.Instance.SpawnRate;
            }

            // With rate 10 at speed 20, the next minion comes between 4 and 14 units ahead.
            m_DistToSpawnNextMinion = m_GamePos  + rate + Random.Range(-rate/2, rate/2) - (WitchController.Instance.CurrentSpeed - 15)/5;

            int randomObj = Random.Range(0, m_storyNode.Minions.Count);
            GamePlayObject objToSpawn = m_storyNode.Minions[randomObj];
            float difliceDice = Random.Range(0f, 1f);
            // Every minion is gated by the difficulty roll, whatever its class.
            if (m_storyNode.difficalty > difliceDice)
            {
	            if (PusteblumePrefs.Instance.ShowTutorial(Tutorial.AvoidObstacles))
	            {
		            PusteblumePrefs.Instance.SetTutorialShown(Tutorial.AvoidObstacles);
		            ShowTutorial(Tutorial.AvoidObstacles);	
	            }
                ObstacleObject minion =
                    Instantiate(objToSpawn.gameObject).GetComponent<ObstacleObject>();
                // Minions always use the moving layer with zero length.
                m_movingLayer.AddObstacle(minion,0,0);
            }
        }
    }

    public void SkipLevel()
    {
        // Delegates the skip entirely to Root.
        Root.Instance.Skip();
    }
}
