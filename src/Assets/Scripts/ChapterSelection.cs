/*
 * Marks the chapter of the last played scene with a highlight image and sets which of six chapter
 * buttons can be pressed. SetupChapters moves the highlight under the matching button and centers
 * it there. It then either enables every button or enables chapter 1 and gates the rest on saved
 * unlock state. Awake registers the single instance and logs an error for a second instance or an
 * unassigned button, but carries on either way.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterSelection : MonoBehaviour
{
	#region singleton

	private static ChapterSelection _instance;

	public static ChapterSelection Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance != null)
		{
			Debugging.Error("ChapterSelection is a singleton");
		}
		_instance = this;

		if (eBook1 == null || eBook2 == null || eBook3 == null || eBook4 == null || eBook5 == null || eBook6 == null)
		{
			Debugging.Error("An Object in ChapterSelection has not been set in the Inspector");
		}
	}

	#endregion
	#region Member Variables

	[SerializeField]
	private Button eBook1;
	[SerializeField]
	private Button eBook2;
	[SerializeField]
	private Button eBook3;
	[SerializeField]
	private Button eBook4;
	[SerializeField]
	private Button eBook5;
	[SerializeField]
	private Button eBook6;
	[SerializeField]
	private Image highlightImg;

	#endregion
	#region setup

	public void SetupChapters(bool onlyEBook)
	{
		//setup highlight
		int chapter = Mathf.CeilToInt((float)PusteblumePrefs.Instance.GetLastScene() / 2);

		switch (chapter)
		{
		case 1:
		// Any chapter outside 1 to 6, such as 0 from scene 0, puts the highlight on the first
		// button.
		default:
			if(eBook1 != null)
			{
				highlightImg.transform.SetParent(eBook1.transform);
			}
			break;
		case 2:
			if(eBook2 != null)
			{
				highlightImg.transform.SetParent(eBook2.transform);
			}
			break;
		case 3:
			if(eBook3 != null)
			{
				highlightImg.transform.SetParent(eBook3.transform);
			}
			break;
		case 4:
			if(eBook4 != null)
			{
				highlightImg.transform.SetParent(eBook4.transform);
			}
			break;
		case 5:
			if(eBook5 != null)
			{
				highlightImg.transform.SetParent(eBook5.transform);
			}
			break;
		case 6:
			if(eBook6 != null)
			{
				highlightImg.transform.SetParent(eBook6.transform);
			}
			break;
		}

		// SetParent keeps the world position by default, so zeroing anchoredPosition is what moves
		// the image onto the new button's anchor.
		highlightImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

		//setup chapters
		if (onlyEBook)
		{
			if(eBook1 != null)
			{
				eBook1.interactable = true;
			}
			if(eBook2 != null)
			{
				eBook2.interactable = true;
			}
			if(eBook3 != null)
			{
				eBook3.interactable = true;
			}
			if(eBook4 != null)
			{
				eBook4.interactable = true;
			}
			if(eBook5 != null)
			{
				eBook5.interactable = true;
			}
			if(eBook6 != null)
			{
				eBook6.interactable = true;
			}
		}
		else
		{
			// Chapter 1 is always pressable; chapters 2 to 6 follow their saved unlock flag.
			if(eBook1 != null)
			{
				eBook1.interactable = true;
			}
			if(eBook2 != null)
			{
				eBook2.interactable 	= PusteblumePrefs.Instance.IsChapterUnlocked(2);
			}
			if(eBook3 != null)
			{
				eBook3.interactable 	= PusteblumePrefs.Instance.IsChapterUnlocked(3);
			}
			if(eBook4 != null)
			{
				eBook4.interactable 	= PusteblumePrefs.Instance.IsChapterUnlocked(4);
			}
			if(eBook5 != null)
			{
				eBook5.interactable 	= PusteblumePrefs.Instance.IsChapterUnlocked(5);
			}
			if(eBook6 != null)
			{
				eBook6.interactable 	= PusteblumePrefs.Instance.IsChapterUnlocked(6);
			}
		}
	}
	#endregion
}
