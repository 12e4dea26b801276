/*
 * Every frame, shows the one title object that matches the language from PusteblumePrefs and hides
 * the other two, so a language change takes effect on the next frame.
 */
using UnityEngine;

public class ShowTitel : MonoBehaviour {

    [SerializeField] GameObject m_german;
    [SerializeField] GameObject m_english;
    [SerializeField] GameObject m_french;

    private void Update () {
        switch (PusteblumePrefs.Instance.GetLanguage()) {
		    case SystemLanguage.German:
                m_german.SetActive (true);
                m_english.SetActive (false);
                m_french.SetActive (false);
                break;
			case SystemLanguage.French:
                m_german.SetActive (false);
                m_english.SetActive (false);
                m_french.SetActive (true);
                break;
            // Any language other than German or French, including English, shows the English
            // title.
            default:
                m_german.SetActive (false);
                m_english.SetActive (true);
                m_french.SetActive (false);
                break;
		}
	}
}
