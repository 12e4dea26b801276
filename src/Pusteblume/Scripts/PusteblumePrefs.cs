/*
 * Keeps the game's saved settings and progress (tutorial counts, a 20-slot high-score table with
 * names, first-play flag, story completion, last scene, language, sound and chapter locks) both in
 * fields and in Unity PlayerPrefs. Every key name goes through Encryption.EncryptString with pass
 * before use. Awake registers the component as the static Instance and calls LoadPlayerPrefs to
 * fill the fields. Setters then update a field and its key, and many of them call PlayerPrefs.Save
 * at once. Chapter locks, GlobalHSEnabled and PlayedOnce have no field and are read straight from
 * PlayerPrefs.
 */
using UnityEngine;

public class PusteblumePrefs : MonoBehaviour {
	internal string pass = "PREFS_KEY_PLACEHOLDER";
	int m_tempLevel = 0,
		m_lastScene = 0;
	/// <summary>
	/// Sorted from best at index 0 to worst; m_highscoreName holds the matching name at the same
	/// index.
	/// </summary>
	int[] m_highscore = new int[20];
	string[] m_highscoreName = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
	/// <summary>
	/// One show count per Tutorial value, indexed by the enum's int; 0 means the tutorial has not
	/// been shown yet.
	/// </summary>
	int[] m_tutorials = new int[7];
	int m_firstTimePlayer = 1;
	bool m_soundOn = true;
	bool m_storyComplited = false;
	SystemLanguage m_language = SystemLanguage.German;

	static PusteblumePrefs _instance;
	public static PusteblumePrefs Instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// Gets the system language.
	/// </summary>
	SystemLanguage GetSystemLanguage() {
		// This also stores the result in m_language. Any language other than German or French
		// becomes English.
		this.m_language = Application.systemLanguage;
		if ((this.m_language != SystemLanguage.German) && (this.m_language != SystemLanguage.French))
			this.m_language = SystemLanguage.English;
		return this.m_language;
	}

	public bool GlobalHSEnabled {
		get {
			// Any stored value above 0 counts as enabled; a missing key reads as 0.
			int var = PlayerPrefs.GetInt( Encryption.EncryptString( "GlobalHS", pass ), 0 );
			return var > 0;
		}
		set {
			int val = ( value == true ) ? 1 : 0;
			PlayerPrefs.SetInt( Encryption.EncryptString( "GlobalHS", pass ), val );
		}
	}

	void Awake() {
		// A second instance only logs an error and still replaces _instance, so the latest Awake
		// wins.
		if (_instance != null)
			Debugging.Error( "PusteblumePrefs is a singleton" );
		_instance = this;

		LoadPlayerPrefs();
	}

	public void ResetTutorials() {
		for (int i = 0; i < m_tutorials.Length; i++) {
			m_tutorials[i] = 0;
			PlayerPrefs.SetInt( Encryption.EncryptString( ( (Tutorial)i ).ToString(), pass ), m_tutorials[i] );
		}
		PlayerPrefs.Save();
	}

	public void ResetHighScore(  ) {
		for (int i = 0; i < m_highscore.Length; i++) {
			m_highscore[i] = 0;
			PlayerPrefs.SetInt( Encryption.EncryptString( "hs" + i, pass ), m_highscore[i] );

			m_highscoreName[i] = string.Empty;
			PlayerPrefs.SetString( Encryption.EncryptString( "hn" + i, pass ), m_highscoreName[i] );
		}

		// Besides the table, this also resets the first-play, sound, last-scene and story values,
		// and writes lvl as 0.
		m_firstTimePlayer = 1;
		m_soundOn = true;
		m_lastScene = 0;
		m_storyComplited = false;

		PlayerPrefs.SetInt( Encryption.EncryptString( "lvl", pass ), 0);
		PlayerPrefs.SetInt( Encryption.EncryptString( "ftp", pass ), 1 );
		PlayerPrefs.SetInt( Encryption.EncryptString( "lastScene", pass ), 0 );
		PlayerPrefs.SetInt( Encryption.EncryptString( "storyComplited", pass ), 0 );
		PlayerPrefs.SetInt( Encryption.EncryptString( "soundOn", pass ), m_soundOn ? 1 : 0 );

		PlayerPrefs.Save();

	}

	public int GetTempLevel() {
		return m_tempLevel;
	}


	public void ResetLastScene() {
		// This stores 1, while ResetHighScore stores 0 for the same key.
		m_lastScene = 1;
		PlayerPrefs.SetInt( Encryption.EncryptString( "lastScene", pass ), 1 );
		PlayerPrefs.Save();
	}

	public void SetLastScene( int value ) {
		Debugging.Info( "SetLastScene: " + value );
		m_lastScene = value;
		PlayerPrefs.SetInt( Encryption.EncryptString( "lastScene", pass ), value );
		PlayerPrefs.Save();
	}

	public int GetLastScene() {
		return m_lastScene;
	}

	public SystemLanguage GetLanguage() {
		return this.m_language;
	}

	public void SetLanguage( SystemLanguage language ) {
		m_language = language;
		// There is no Save call here, so the value is written on the next PlayerPrefs.Save or when
		// the application quits.
		PlayerPrefs.SetInt( Encryption.EncryptString( "language", pass ), (int)language );
	}
	public void SetStoryCompleted( bool value ) {
		this.m_storyComplited = value;
		Debugging.Info( "StoryComplited: " + value );
		PlayerPrefs.SetInt( Encryption.EncryptString( "storyComplited", pass ), value == true ? 1 : 0 );
		// Completing the story also sets lastScene to 1 through ResetLastScene, which saves on its
		// own.
		if (value == true) ResetLastScene();
		PlayerPrefs.Save();
	}

	public bool GetStoryCompleted() {
		return this.m_storyComplited;
	}


	/// <summary>
	/// Loads the player prefs.
	/// This need to be extended if new PlayerPref values are added!!
	/// </summary>
	public void LoadPlayerPrefs() {
		for (int i = 0; i < m_tutorials.Length; i++) {
			m_tutorials[i] = PlayerPrefs.GetInt( Encryption.EncryptString( ( (Tutorial)i ).ToString(), pass ), 0 );
		}

		for (int i = 0; i < m_highscore.Length; i++) {
			m_highscore[i] = PlayerPrefs.GetInt( Encryption.EncryptString( "hs" + i, pass ), 0 );
			m_highscoreName[i] = PlayerPrefs.GetString( Encryption.EncryptString( "hn" + i, pass ), string.Empty );
		}

		m_firstTimePlayer = PlayerPrefs.GetInt( Encryption.EncryptString( "ftp", pass ), 1 );
		this.m_storyComplited = PlayerPrefs.GetInt( Encryption.EncryptString( "storyComplited", pass ), 0 ) > 0;
		m_lastScene = PlayerPrefs.GetInt( Encryption.EncryptString( "lastScene", pass ), 0 );
		// The default argument runs GetSystemLanguage on every load, so m_language is mapped from
		// the system first and then replaced by any stored value.
		this.m_language = (SystemLanguage)PlayerPrefs.GetInt( Encryption.EncryptString( "language", pass ), (int)GetSystemLanguage() );
		// Only exactly 1 counts as on here, while other flags treat any value above 0 as true.
		this.m_soundOn = PlayerPrefs.GetInt( Encryption.EncryptString( "soundOn", pass ), 1 ) == 1;
	}

	public int[] GetHighScores() {
		// Returns the live array, so a caller's changes alter the table without being saved.
		return m_highscore;
	}

	public string[] GetHighScoreNames() {
		return m_highscoreName;
	}

	public bool ShowTutorial( Tutorial tutorial ) {
		// True until SetTutorialShown has run once for this tutorial; an index outside 0 to 6
		// throws.
		return ( m_tutorials[(int)tutorial] < 1 );
	}

	//0 = 1st place, -1 = out of highscore
	public int WillScoreComeInHighScore( int score ) {
		int i = 0;
		for (; i < m_highscore.Length; i++) {
			// A tie ranks above the equal stored score. With 50, 40, 30 and then zeros, a score of
			// 40 stops at i=1. Only a score below every entry, such as -1 when the last slot holds
			// 0, returns -1.
			if (m_highscore[i] <= score)
				break;
		}

		if (i < m_highscore.Length)
			return i;
		else
			return -1;
	}

	public void AddScore( int score, string scoreName ) {
		Debugging.Info( "AddScore: " + scoreName + " " + score );
		int i = 0;
		for (; i < m_highscore.Length; i++) {
			if (m_highscore[i] <= score)
				break;
		}

		if (i < m_highscore.Length) {
			int loc = i;
			// Moves entries loc to 18 down one slot and drops the old last entry. For example,
			// inserting 45 into 50, 40, 30 gives loc 1, so 30 moves to 3, 40 moves to 2, and then
			// 45 takes slot 1.
			for (i = m_highscore.Length - 2; i >= loc; i--) {
				m_highscore[i + 1] = m_highscore[i];
				m_highscoreName[i + 1] = m_highscoreName[i];
			}
			m_highscore[loc] = score;
			m_highscoreName[loc] = scoreName;

			//save
			for (i = 0; i < m_highscore.Length; i++) {
				PlayerPrefs.SetInt( Encryption.EncryptString( "hs" + i, pass ), m_highscore[i] );
				PlayerPrefs.SetString( Encryption.EncryptString( "hn" + i, pass ), m_highscoreName[i] );
			}

			PlayerPrefs.Save();
		}
	}

	public void SetTutorialShown( Tutorial tutorial ) {
		// Counts how often the tutorial was shown; ShowTutorial only checks whether the count is
		// below 1.
		m_tutorials[(int)tutorial]++;
		PlayerPrefs.SetInt( Encryption.EncryptString( tutorial.ToString(), pass ), m_tutorials[(int)tutorial] );
		PlayerPrefs.Save();
	}

	public void SetFirstTimePlayed() {
		m_firstTimePlayer = 0;
		PlayerPrefs.SetInt( Encryption.EncryptString( "ftp", pass ), m_firstTimePlayer );
		PlayerPrefs.Save();
	}

	public bool GetSoundOn() {
		return m_soundOn;
	}

	public void SetSoundOn( bool soundOn ) {
		m_soundOn = soundOn;
		PlayerPrefs.SetInt( Encryption.EncryptString( "soundOn", pass ), m_soundOn ? 1 : 0 );
		PlayerPrefs.Save();
	}

	public void SetChapterUnlocked( int chapterNum ) {
		string unlocked = "Chapter" + chapterNum + "Unlocked";
		// Not saved here. The key is built from the number, so chapter 3 uses Chapter3Unlocked.
		PlayerPrefs.SetInt( Encryption.EncryptString( unlocked, pass ), 1 );
	}

	public void SetChapterLocked( int chapterNum ) {
		string unlocked = "Chapter" + chapterNum + "Unlocked";
		PlayerPrefs.SetInt( Encryption.EncryptString( unlocked, pass ), 0 );
	}

	public bool IsChapterUnlocked( int chapterNum ) {
		string unlocked = "Chapter" + chapterNum + "Unlocked";
		return (PlayerPrefs.GetInt( Encryption.EncryptString( unlocked, pass ), 0 ) > 0);
	}

	public bool IsNextChapterLocked( int curChapter ) {
		string unlocked = "Chapter" + ( curChapter + 1 ) + "Unlocked";
		// A key that was never written reads as 0, so that chapter counts as locked.
		return (PlayerPrefs.GetInt( Encryption.EncryptString( unlocked, pass ), 0 ) < 1);
	}
	internal bool PlayedOnce {
		get {
			return PlayerPrefs.GetInt( Encryption.EncryptString( "PlayedOnce", pass ), 0 ) > 0;
		}
		set {
			int b = value ? 1 : 0;
			PlayerPrefs.SetInt( Encryption.EncryptString( "PlayedOnce", pass ), b );
		}
	}
}
