/*
 * Checks the start menu through Player's clicks and the text Player.Show lists: the splash,
 * language and sound buttons, popups, the parental gate, the parents' window, the highscore list
 * and settings kept across a restart. Settings are read back through Prefs and, for the language,
 * straight from PlayerPrefs under a key encrypted with Prefs.pass, which proves they are stored
 * and not only shown. The first test also runs Program.Main with scripted console input and a
 * prefs file chosen through PUSTEBLUME_PREFS; two tests read such a file back with
 * Host.UsePrefsFile.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Pusteblume.Example;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pusteblume.Tests
{
	/// <summary>The start menu: its popups, languages, sound, parental gate, parents' window, highscore list and saved settings.</summary>
	public class MenuTests : GameTest
	{
		[Fact]
		public void SplashFadesIntoTheStartMenu()
		{
			Player.StartGame();
			// The splash must last past one second with no menu yet, and give way to the menu
			// within three more.
			Host.Run(1);
			Assert.NotNull(Find<SplashController>());
			Assert.Null(Find<MainUIController>());
			Assert.True(Until(() => Find<MainUIController>() != null, 3));
			Host.Frame();
			Assert.Null(Find<SplashController>());
			Assert.Equal("Dandelion", Shown("TitleEnglish"));
			Assert.Null(Shown("TitleGerman"));
			Assert.Equal("Root", Root.Instance.name);
			Assert.NotNull(StoryUIController.Instance);
			Assert.NotNull(BlowballCurtainController.Instance);
			// The windmill must have turned within a second.
			Quaternion turned = Named<Transform>("Windmill").rotation;
			Host.Run(1);
			Assert.NotEqual(turned.z, Named<Transform>("Windmill").rotation.z);
			NoExceptions();

			// the start as README gives it: a command it can't read is answered, and the game goes on to quit and save
			string file = Path.GetTempFileName();
			var output = new StringWriter();
			TextWriter console = Console.Out;
			Environment.SetEnvironmentVariable("PUSTEBLUME_PREFS", file);
			// The script holds a valid wait, a wait without a number, an unknown key and a
			// language click; Main answers the two bad lines with lines starting "> " and still
			// returns 0.
			Console.SetIn(new StringReader("wait 3\nwait soon\nkey Right\nclick German\n"));
			Console.SetOut(output);
			try
			{
				Assert.Equal(0, Program.Main());
			}
			finally
			{
				Console.SetOut(console);
				Environment.SetEnvironmentVariable("PUSTEBLUME_PREFS", null);
			}
			Assert.Contains("> wait takes seconds", output.ToString());
			Assert.Contains("> unknown key: Right", output.ToString());
			// Loading the file Main wrote shows the German click was saved.
			Host.UsePrefsFile(file);
			File.Delete(file);
			Assert.Equal((int)SystemLanguage.German, PlayerPrefs.GetInt(Encryption.EncryptString("language", Prefs.pass)));
		}

		[Fact]
		public void LanguageButtonsSaveTheChoiceAndTheTextsFollow()
		{
			StartMenu();
			Click("German");
			Host.Frame();
			Assert.Equal(SystemLanguage.German, Prefs.GetLanguage());
			Assert.False(Named<Image>("GermanDisabled").enabled);
			Assert.True(Named<Image>("EnglishDisabled").enabled);
			Assert.Equal("Pusteblume", Shown("TitleGerman"));
			Assert.Equal("Laden...", Shown("LoadingText"));
			Click("Highscore");
			// The German highscore list labels its places "Platz".
			Assert.StartsWith("Platz 1", Shown("Names"));
			Click("HighscoreClose");
			Click("French");
			Host.Frame();
			Assert.Equal("Chargement...", Shown("LoadingText"));
			Assert.Equal("Pissenlit", Shown("TitleFrench"));
			CompleteStory();
			Click("EBook");
			Assert.Equal("Sélection du chapitre", Shown("ChapterSelectionTitle"));
			Assert.Equal(SystemLanguage.French, (SystemLanguage)PlayerPrefs.GetInt(Encryption.EncryptString("language", Prefs.pass)));
		}

		[Fact]
		public void SoundButtonSwitchesTheSoundAndItsMark()
		{
			StartMenu();
			Click("Sound");
			Host.Frame();
			Assert.False(Prefs.GetSoundOn());
			Assert.True(AudioListener.pause);
			Assert.True(Named<Image>("SoundOff").gameObject.activeInHierarchy);
			Click("Sound");
			Host.Frame();
			Assert.True(Prefs.GetSoundOn());
			Assert.False(AudioListener.pause);
			Assert.False(Named<Image>("SoundOff").gameObject.activeInHierarchy);
		}

		[Fact]
		public void OnePopupAtATimeAndAClickOutsideClosesIt()
		{
			StartMenu();
			// While Credits is open, the Privacy click does nothing.
			Click("Credits");
			Click("Privacy");
			Assert.NotNull(Shown("CreditsText"));
			Assert.Null(Shown("PrivacyEnglish"));
			Click("Outside");
			Assert.Null(Shown("CreditsText"));
			Click("Privacy");
			Assert.NotNull(Shown("PrivacyEnglish"));
			Assert.Null(Shown("PrivacyGerman"));
			// Slider and scroll view follow each other: the slider moves the view at once, the
			// view moves the slider after a frame.
			Named<Slider>("PrivacySlider").value = 0.25f;
			Assert.Equal(0.25f, Named<ScrollRect>("PrivacyScroll").verticalNormalizedPosition);
			Named<ScrollRect>("PrivacyScroll").verticalNormalizedPosition = 0.75f;
			Host.Frame();
			Assert.Equal(0.75f, Named<Slider>("PrivacySlider").value);
			Click("PrivacyClose");
			Click("German");
			Click("Privacy");
			Assert.NotNull(Shown("PrivacyGerman"));
			Assert.Null(Shown("PrivacyEnglish"));
			Click("Outside");
			Click("Tutorials");
			Assert.NotNull(Shown("TutorialsText"));
		}

		static int Answer()
		{
			// The question reads like "12/4=?"; the answer is the integer quotient, here 3.
			string[] parts = Shown("Question").Replace("=?", "").Split('/');
			return int.Parse(parts[0]) / int.Parse(parts[1]);
		}

		static void PassParentalGate()
		{
			Click("Parents");
			Click("Answer" + Answer());
			Assert.True(Until(() => Has("Reset"), 3));
		}

		[Fact]
		public void ParentalGateOpensOnlyOnTheRightAnswer()
		{
			StartMenu();
			Click("Parents");
			Assert.Matches(@"^\d+/\d+=\?$", Shown("Question"));
			// Picks a wrong answer: 3 when the right one is 2, otherwise 2.
			Click("Answer" + (Answer() == 2 ? 3 : 2));
			Host.Run(0.5f);
			Assert.InRange(Named<Image>("Wrong").fillAmount, 0.4f, 0.6f);
			Assert.Equal(0, Named<Image>("Correct").fillAmount);
			// After a wrong answer the gate closes by itself within 3 seconds, without opening the
			// parents' window.
			Assert.True(Until(() => !Has("ParentsGateClose"), 3));
			Assert.False(Has("Reset"));
			Assert.False(Root.Instance.menuOpened);
			PassParentalGate();
			Assert.Equal(1, Named<Image>("Correct").fillAmount);
		}

		[Fact]
		public void ParentsResetTheAppAfterAConfirmAndSwitchGlobalHighscores()
		{
			StartMenu();
			Click("German");
			Click("Sound");
			// Several settings are changed first, so the reset can be seen undoing each one.
			Prefs.AddScore(50, "Anna");
			Prefs.SetTutorialShown(Tutorial.Boost);
			PassParentalGate();
			Click("Reset");
			Assert.Contains("zurücksetzen", Shown("ResetInfo"));
			// No leaves the saved scores untouched.
			Click("ResetNo");
			Assert.Equal(50, Prefs.GetHighScores()[0]);
			Click("Reset");
			Click("ResetYes");
			Host.Frame();
			// Yes restores defaults: empty scores, English, sound on, tutorials to show, story not
			// completed.
			Assert.Equal(0, Prefs.GetHighScores()[0]);
			Assert.Equal("", Prefs.GetHighScoreNames()[0]);
			Assert.Equal(SystemLanguage.English, Prefs.GetLanguage());
			Assert.True(Prefs.GetSoundOn());
			Assert.True(Prefs.ShowTutorial(Tutorial.Boost));
			Assert.False(Prefs.GetStoryCompleted());
			Assert.True(Has("Reset"));

			Click("GlobalHS");
			Assert.Contains("Google Play", Shown("InfoText"));
			Click("Decline");
			Assert.False(Prefs.GlobalHSEnabled);
			Click("GlobalHS");
			Click("Accept");
			Assert.True(Prefs.GlobalHSEnabled);
			// Accepting switches Social.Active to the Google Play Games platform.
			Assert.IsType<PlayGamesPlatform>(Social.Active);
			Assert.False(Named<Image>("GlobalHSCross").gameObject.activeSelf);
			Host.Run(1);
			Assert.False(Social.localUser.authenticated);
			Click("GlobalHS");
			Assert.False(Prefs.GlobalHSEnabled);
			Assert.True(Named<Image>("GlobalHSCross").gameObject.activeSelf);
			NoExceptions();
		}

		[Fact]
		public void HighscoreListShowsTheTwentyLocalScores()
		{
			StartMenu();
			Prefs.AddScore(120, "Anna");
			// A blank name is listed as its rank label, here "Rank 2".
			Prefs.AddScore(80, " ");
			Click("Highscore");
			// The list always has 20 places, empty ones scoring 0.
			Assert.Equal(20, Shown("Ranks").Split(" | ").Length);
			Assert.StartsWith("1.  | 2.  | 3. ", Shown("Ranks"));
			Assert.StartsWith("Anna | Rank 2 | Rank 3", Shown("Names"));
			Assert.StartsWith("120 | 80 | 0", Shown("Scores"));
			// The global button is hidden until global highscores are enabled.
			Assert.False(Has("HighscoreGlobal"));
			// The open highscore list keeps the privacy popup from opening.
			Click("Privacy");
			Assert.Null(Shown("PrivacyEnglish"));
			Click("HighscoreClose");
			Prefs.GlobalHSEnabled = true;
			Click("Highscore");
			Click("HighscoreGlobal");
			Host.Run(1);
			Assert.False(Social.localUser.authenticated);
			NoExceptions();
		}

		[Fact]
		public void SettingsAreThereAgainAfterARestart()
		{
			string file = Path.GetTempFileName();
			Host.UsePrefsFile(file);
			StartMenu();
			Click("French");
			Click("Sound");
			Prefs.AddScore(70, "Lea");
			Prefs.SetTutorialShown(Tutorial.Lifes);
			Prefs.GlobalHSEnabled = true;
			// Keys are stored encrypted, so the plain key "language" never exists.
			Assert.False(PlayerPrefs.HasKey("language"));
			Host.Quit();

			// A fresh start that loads the same file must bring every changed setting back.
			Host.Reset(2);
			Host.UsePrefsFile(file);
			StartMenu();
			File.Delete(file);
			Assert.Equal(SystemLanguage.French, Prefs.GetLanguage());
			Assert.False(Prefs.GetSoundOn());
			Assert.Equal(70, Prefs.GetHighScores()[0]);
			Assert.Equal("Lea", Prefs.GetHighScoreNames()[0]);
			Assert.False(Prefs.ShowTutorial(Tutorial.Lifes));
			Assert.True(Prefs.GlobalHSEnabled);
			Assert.Equal("Pissenlit", Shown("TitleFrench"));
		}
	}
}
