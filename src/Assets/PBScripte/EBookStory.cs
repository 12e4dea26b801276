/*
 * Registers itself with Root.Instance under its GameObject's name while it exists, and starts the
 * assigned scene manager's movie when StartEBookScene is called.
 */
using UnityEngine;

public class EBookStory : MonoBehaviour {

    [SerializeField]
    public Camera MainCamera;

    [SerializeField]
    public PBSceneManager m_PBSceneManager;

    [SerializeField]
    public float Length = 19;

    public string SceneName
    {
        get
        {
            return gameObject.name;
        }
    }

    /// <summary>
    /// When Root.Instance is null at Awake, the chapter is never registered and OnDestroy does not
    /// remove it either.
    /// </summary>
    void Awake()
    {
        if (Root.Instance != null)
        {
            Root.Instance.AddEBookChapter(SceneName, this);
        }
    }

	public void StartEBookScene()
	{
		if (m_PBSceneManager)
		{
			m_PBSceneManager.StartMovie ();
		}
	}

    void OnDestroy()
    {
        if (Root.Instance != null)
        {
            Root.Instance.RemoveEBookChapter(SceneName);
        }
    }
}
