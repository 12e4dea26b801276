// The start menu and the six eBook chapters, built in code as Unity's scene files "Startmenu" and
// "Chapter1" … "Chapter6" hold them, with blank placeholder art.
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Pusteblume.Example.Build;

namespace Pusteblume.Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Registers the start menu and one scene per chapter, "Chapter1" to "Chapter6".
		/// </summary>
		static void RegisterMenu()
		{
			Host.RegisterScene("Startmenu", Startmenu);
			for (int i = 1; i <= 6; i++)
			{
				// The number is copied into a local on each pass, so each lambda keeps its own
				// chapter instead of the loop's shared i.
				int n = i;
				Host.RegisterScene("Chapter" + n, () => Chapter(n));
			}
		}

		/// <summary>An inactive popup with its background image.</summary>
		static GameObject Popup(string name, GameObject parent, out Image background)
		{
			// The popup starts hidden. Its background comes back through the out parameter so that
			// MenuUI can receive it.
			GameObject popup = UI(name, parent).Inactive();
			background = Image(name + "BG", popup);
			return popup;
		}

		/// <summary>A scroll view whose content is taller than the view, and the slider beside it (at the top).</summary>
		static ScrollRect Scroll(string name, GameObject parent, out GameObject content, out Slider slider)
		{
			// The view is 300 tall and the content 1200, four views' worth of scrolling.
			GameObject view = UI(name + "Scroll", parent);
			((RectTransform)view.transform).sizeDelta = new Vector2(400, 300);
			content = UI(name + "Content", view);
			((RectTransform)content.transform).sizeDelta = new Vector2(400, 1200);
			// The slider starts at 1, the top of the content.
			slider = UI(name + "Slider", parent).Add<Slider>("m_value", 1f);
			return view.Add<ScrollRect>("m_content", (RectTransform)content.transform);
		}

		static void Startmenu()
		{
			// PusteblumePrefs first: its Awake loads the settings that the others read
			GameObject root = Obj("Startmenu", null, typeof(PusteblumePrefs), typeof(Canvas));
			GameObject controller = UI("MenuController", root);
			MainUIController main = controller.Add<MainUIController>();
			MenuUI menu = controller.Add<MenuUI>();
			ChapterSelection selection = controller.Add<ChapterSelection>();
			// A button named "Outside" calls ClickCheck.
			Button("Outside", root, menu.ClickCheck);

			GameObject mainMenu = UI("MainMenu", root);
			// The windmill's transform goes to MenuUI as m_Windmill.
			Image windmill = Image("Windmill", mainMenu).With(w => w.gameObject.At(-300, -100));
			GameObject title = UI("Title", mainMenu).At(0, 200);
			// The title holds one text per language, and ShowTitel receives all three.
			title.Add<ShowTitel>("m_german", Text("TitleGerman", title, "Pusteblume").gameObject,
				"m_english", Text("TitleEnglish", title, "Dandelion").gameObject, "m_french", Text("TitleFrench", title, "Pissenlit").gameObject);
			Button start = Button("Start", mainMenu, menu.StartPressed);
			Button ebook = Button("EBook", mainMenu, () => menu.ShowChapterSelection(true));
			Button flyer = Button("EndlessFlyer", mainMenu, main.StartEndlessFlyerPressed);
			start.gameObject.At(0, 0);
			ebook.gameObject.At(-200, 0);
			flyer.gameObject.At(200, 0);
			Button("Highscore", mainMenu, menu.ShowHighscore);
			Button("Credits", mainMenu, menu.ShowCredits);
			Button("Privacy", mainMenu, menu.ShowPrivacy);
			Button("Tutorials", mainMenu, menu.ShowTutorials);
			GameObject soundOff = Image("SoundOff", Button("Sound", mainMenu, menu.AudioPressed).gameObject).gameObject.Inactive();
			var mainFields = new List<object>();
			// Each language has a button and two images. The button name is capitalised, for
			// example "German", and the field names use lower case, for example "m_germanEnable"
			// and "m_germanDisable".
			foreach (var (language, press) in new (string, UnityEngine.Events.UnityAction)[] { ("german", main.GermanPressed), ("english", main.EnglishPressed), ("french", main.FrenchPressed) })
			{
				string name = char.ToUpper(language[0]) + language.Substring(1);
				GameObject button = Button(name, mainMenu, press).gameObject;
				mainFields.AddRange(new object[] { "m_" + language + "Enable", Image(name + "Enabled", button), "m_" + language + "Disable", Image(name + "Disabled", button) });
			}
			Button("Parents", mainMenu, menu.ShowParental);

			GameObject loadingBar = UI("LoadingBar", root).At(0, -50);
			Image loadingProgress = Image("LoadingProgress", loadingBar);
			// The loading bar starts empty.
			loadingProgress.fillAmount = 0;
			Text loadingText = Text("LoadingText", loadingBar);

			GameObject credits = Popup("CreditsPopup", root, out Image creditsBG);
			Text("CreditsText", credits, "Pusteblume | Story, pictures, music and code: the Pusteblume team");
			Button("CreditsClose", credits, menu.HideCredits);

			GameObject privacy = Popup("PrivacyPopup", root, out Image privacyBG);
			ScrollRect privacyScroll = Scroll("Privacy", privacy, out GameObject privacyContent, out Slider privacySlider);
			// The slider's value is ignored, and MenuUI reads the scroll position when called.
			privacySlider.onValueChanged.AddListener(v => menu.OnChangePrivacyPos());
			Text privacyDE = Text("PrivacyGerman", privacyContent, "Datenschutz: Pusteblume sammelt keine persönlichen Daten. Nur wenn die Eltern die globalen Highscores einschalten, meldet sich das Spiel bei Google Play Games an.");
			Text privacyEN = Text("PrivacyEnglish", privacyContent, "Privacy: Pusteblume collects no personal data. Only when the parents switch on the global highscores does the game sign in to Google Play Games.");
			Button("PrivacyClose", privacy, menu.HidePrivacy);

			GameObject tutorials = Popup("TutorialsPopup", root, out _);
			Text("TutorialsText", tutorials, "Hold the screen: the witch rises | let go: she sinks | swipe right: a looping | swipe left: slower");
			Button("TutorialsClose", tutorials, menu.HideTutorials);

			GameObject highscore = Popup("HighscorePopup", root, out Image highscoreBG);
			ScrollRect highscoreScroll = Scroll("Highscore", highscore, out GameObject highscoreContent, out Slider highscoreSlider);
			highscoreSlider.onValueChanged.AddListener(v => menu.OnChangeHighscorePos());
			Text ranks = Text("Ranks", highscoreContent), names = Text("Names", highscoreContent), scores = Text("Scores", highscoreContent);
			Button global = Button("HighscoreGlobal", highscore, menu.ShowGlobal);
			Button("HighscoreClose", highscore, menu.HideHighScore);

			GameObject gate = Popup("ParentsGate", root, out Image gateBG);
			Text question = Text("Question", gate);
			Image correct = Image("Correct", gate), wrong = Image("Wrong", gate);
			// Eight answer buttons, for the numbers 2 to 9.
			for (int i = 2; i <= 9; i++)
			{
				// The number is copied into a local per pass, so each button's lambda reports its
				// own number.
				int answer = i;
				Button("Answer" + answer, gate, () => menu.ParentalAnswer(answer));
			}
			Button("ParentsGateClose", gate, menu.HideParental);

			GameObject parents = Popup("ParentsWindow", root, out Image parentsBG);
			Button("Reset", parents, menu.PressedReset);
			Image globalCross = Image("GlobalHSCross", Button("GlobalHS", parents, menu.ToggleGlobalHS).gameObject);
			Button("ParentsClose", parents, menu.HideParentsWindow);

			GameObject reset = Popup("ResetDialog", root, out Image resetBG);
			Text resetInfo = Text("ResetInfo", reset);
			Button("ResetYes", reset, () => menu.ResetPrefs(true));
			Button("ResetNo", reset, () => menu.ResetPrefs(false));

			GameObject info = Popup("InfoPopup", root, out Image infoBG);
			Text infoText = Text("InfoText", info);
			Button("Accept", info, () => menu.AcceptGlobal(true));
			Button("Decline", info, () => menu.AcceptGlobal(false));

			// its buttons get their listeners from MenuUI.ShowChapterPopup
			GameObject chapterPopup = Popup("ChapterPopup", root, out Image chapterPopupBG);
			Text restartDE = Text("ContinueGerman", chapterPopup, "Möchtest du weiterlesen, wo du aufgehört hast, oder ein Kapitel wählen?");
			Text restartEN = Text("ContinueEnglish", chapterPopup, "Do you want to go on where you stopped, or choose a chapter?");
			Text restartFR = Text("ContinueFrench", chapterPopup, "Veux-tu continuer là où tu t'es arrêté, ou choisir un chapitre ?");
			Button restartYes = Button("Continue", chapterPopup, null), restartNo = Button("Chapters", chapterPopup, null);

			GameObject chapters = Popup("ChapterSelectionPopup", root, out _);
			Text chapterTitle = Text("ChapterSelectionTitle", chapters);
			var books = new List<object>();
			// The books list holds field-name and button pairs, "eBook1" and its button through
			// "eBook6". The buttons sit at x = -150 to 350, 100 apart.
			for (int i = 1; i <= 6; i++)
			{
				int node = 2 * i - 1; // the chapter's eBook node; its flyer follows
				// For chapter i the button passes 2i - 1 to StartAt, that is 1, 3, … 11.
				books.AddRange(new object[] { "eBook" + i, Button("Chapter" + i, chapters, () => menu.StartAt(node)).With(b => b.gameObject.At(-250 + 100 * i, 0)) });
			}
			// books[1] is the Chapter1 button, so the highlight starts on the first chapter.
			books.AddRange(new object[] { "highlightImg", Image("Highlight", ((Button)books[1]).gameObject) });
			Button("ChapterSelectionClose", chapters, menu.HideChapterSelection);

			GameObject music = Obj("Music", root);
			music.Add<StartMenuAudio>("m_music", Audio(music, "MenuMusic", 60, true));
			AudioSource endlessSound = Audio(Obj("EndlessSound", root), "EndlessFlyerUnlocked", 2);
			Image viewBlocker = Image("ViewBlocker", root);
			viewBlocker.gameObject.SetActive(false);
			// The start effect is made through Host.Prefab and handed to MainUIController as
			// m_StartEffect.
			GameObject startEffect = Host.Prefab(() => { GameObject go = Obj("StartEffect"); go.Add<ParticleSystem>(); return go; });

			// Walks the list two entries at a time, so it handles 7 pairs: six chapter buttons and
			// the highlight.
			selection.With(s => { for (int i = 0; i < books.Count; i += 2) Set(s, (string)books[i], books[i + 1]); });
			mainFields.AddRange(new object[] {
				"m_StartGameNormal", start.GetComponent<Image>(), "m_StartFlyerNormal", flyer.GetComponent<Image>(), "m_StartFlyerButton", flyer,
				"m_StartEbookNormal", ebook.GetComponent<Image>(), "m_StartEbookButton", ebook, "m_StartEffect", startEffect,
				"m_PosStartGame", UI("PosStartGame", start.gameObject), "m_PosStartFlyer", UI("PosStartFlyer", flyer.gameObject),
				"m_PosStartEbook", UI("PosStartEbook", ebook.gameObject), "m_MainMenu", mainMenu, "m_ParentsMenu", parents,
				// the old languages page: nothing opens it any more (the language buttons are on the main menu)
				"m_LanguagesMenu", UI("LanguagesMenu", root).Inactive(), "m_ResetDialog", reset, "m_endlessSound", endlessSound });
			// The language fields collected above come first in the list, followed by the buttons,
			// images and menus.
			controller.Add<MainUIController>(mainFields.ToArray());
			controller.Add<MenuUI>("m_Windmill", windmill.transform, "menuCanvas", root.GetComponent<Canvas>(), "viewBlocker", viewBlocker,
				"privacyDlgObj", privacy, "privacyBG", privacyBG, "textGermanObj", privacyDE.gameObject, "textEnglishObj", privacyEN.gameObject,
				"rectTransformD", (RectTransform)privacyDE.transform, "rectTransformEN", (RectTransform)privacyEN.transform,
				"privacyScrollView", privacyScroll, "privacySlider", privacySlider,
				"rankText", ranks, "nameText", names, "scoreText", scores, "highscore", highscore, "highscoreBG", highscoreBG,
				"highscoreScrollView", highscoreScroll, "highscoreSlider", highscoreSlider, "globalButton", global,
				"creditsObj", credits, "creditsBG", creditsBG, "soundDisableObj", soundOff,
				"m_ParentsGate", gate, "m_ParentsBG", gateBG, "m_Question", question, "correct", correct, "wrong", wrong,
				"parentsWindow", parents, "parentsBG", parentsBG, "resetBG", resetBG, "resetInfoText", resetInfo, "globalHSCross", globalCross,
				"infoUI", info, "infoBG", infoBG, "infoText", infoText,
				"m_chapterSelectionPopup", chapters, "chapterSelectionTitle", chapterTitle, "m_chapterPopup", chapterPopup,
				"m_chapterPopupBG", chapterPopupBG, "restartDE", restartDE, "restartEN", restartEN, "restartFR", restartFR,
				"restartYes", restartYes, "restartNo", restartNo, "m_tutorialPopup", tutorials,
				"loadingBar", (RectTransform)loadingBar.transform, "loadingProgress", loadingProgress, "loadingText", loadingText);
		}

		/// <summary>
		/// One line of words per chapter, taken by index n - 1. Chapter 3 has four words and the
		/// others have five.
		/// </summary>
		static readonly string[][] s_chapterWords =
		{
			new[] { "Es", "war", "einmal", "eine", "Hexe" },
			new[] { "Sie", "flog", "über", "die", "Berge" },
			new[] { "Im", "Wald", "wuchsen", "Pusteblumen" },
			new[] { "Der", "Wind", "trug", "sie", "fort" },
			new[] { "Sie", "flog", "durch", "dunkle", "Höhlen" },
			new[] { "Und", "dann", "flog", "sie", "heim" },
		};

		/// <summary>
		/// Each word mesh gets a MeshRenderer and then a TextMesh in the given colour.
		/// </summary>
		static TextMesh WordMesh(string name, GameObject parent, Color color)
		{
			GameObject go = Obj(name, parent);
			go.Add<MeshRenderer>();
			return go.Add<TextMesh>("m_color", color);
		}

		/// <summary>A chapter: its content (camera, movie, music, words) starts inactive; PBSceneManager.StartMovie activates it.</summary>
		static void Chapter(int n)
		{
			// The root carries the story, the scene manager and the pause handler. The components
			// added below receive their references.
			GameObject root = Obj("Chapter" + n, null, typeof(EBookStory), typeof(PBSceneManager), typeof(PauseAudio));
			Camera camera = Obj("Camera", root).Inactive().Add<Camera>("m_orthographicSize", 7f);
			MediaPlayerCtrl movie = Obj("Movie", root).Inactive().Add<MediaPlayerCtrl>("m_duration", 6000);
			AudioSource music = Audio(Obj("Music", root).Inactive(), "Chapter" + n + "Music", 8);
			GameObject words = Obj("Words", root).Inactive();
			TextBlende blende = Host.Prefab(() =>
			{
				GameObject go = Obj("TextBlende");
				return go.Add<TextBlende>("m_TextMeshBlack", WordMesh("Black", go, Color.black), "m_TextMeshWhite", WordMesh("White", go, Color.white));
			});
			// Each word gets its own position, start time and size, so the three lists stay as
			// long as the word list.
			string[] text = s_chapterWords[n - 1];
			var positions = new List<Vector3>();
			var times = new List<float>();
			var sizes = new List<int>();
			for (int i = 0; i < text.Length; i++)
			{
				// Words are set 2 units apart from x = -4, at a height of 2. Five words take x =
				// -4, -2, 0, 2, 4.
				positions.Add(new Vector3(-4 + 2 * i, 2, 0));
				times.Add(0.5f * (i + 1));
				sizes.Add(40);
			}
			// Each word shows at 0.5 times its position in the line (0.5, 1.0, …), starting
			// without delay, and lasts 3.
			words.Add<ShowTextByWord>("m_Text", new List<string>(text), "m_Positions", positions, "m_Time", times, "m_Size", sizes,
				"m_prefabTextBlende", blende, "m_TextLifeTime", 3f, "m_DelayToStart", 0f);
			root.Add<EBookStory>("MainCamera", camera, "m_PBSceneManager", root.GetComponent<PBSceneManager>(), "Length", 6f);
			root.Add<PBSceneManager>("m_movie", movie, "m_music", music);
			root.Add<PauseAudio>("m_audioSource", new List<AudioSource> { music }, "m_videoPlayer", movie);
			// Only the last chapter gets an end camera and an inactive fade sprite that fades to
			// the background.
			if (n == 6)
			{
				root.Add<EndCamera>("m_endCamera", camera);
				Sprite("Fade", root, 20, 12).gameObject.Inactive().Add<SceneFadeToBackground>();
			}
			// the chapter's own camera when the scene is opened alone
			Obj("SceneCamera", null, typeof(Camera), typeof(DestroyOnStart));
		}
	}
}
