/*
 * Drives the story through the menu as a player would, clicking, skipping and holding, and checks
 * the order of chapters and levels, eBook playback, pausing and the saved progress. The helpers
 * read the last scene from the prefs and the movie position from the VideoSeek player pref. A word
 * counts as shown when the player's view holds a "Black: " entry for it. Scenes alternate between
 * chapter and level, so chapter n is scene 2n-1 and its level is 2n.
 */
using System.Linq;
using UnityEngine;
using Pusteblume.Example;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

namespace Pusteblume.Tests
{
	/// <summary>The story: start and chapter choice, playback, eBook mode, pause, resume, home and skip, and the chapter and seek bookkeeping they rest on.</summary>
	public class StoryTests : GameTest
	{
		static int LastScene => Prefs.GetLastScene();
		static int Seek => PlayerPrefs.GetInt("VideoSeek");

		static bool Words(params string[] words) => words.All(w => Player.Show().Contains("Black: " + w));

		/// <summary>
		/// Leaves through the pause panel, waits up to 3 for the main menu, then gives it one more
		/// frame before the next click.
		/// </summary>
		static void Home()
		{
			Click("Pause");
			Click("Home");
			Assert.True(Until(() => Find<MainUIController>() != null, 3));
			Host.Frame();
		}

		[Fact]
		public void FirstStartPlaysChapterOneLaterContinueOrTheChaptersReached()
		{
			StartMenu();
			Click("Start");
			Assert.True(Until(() => Words("Es"), 5));
			Assert.Equal(1, LastScene);
			// Skipping until scene 5 reaches chapter 3's movie, so below chapters 1 to 3 are open,
			// 4 to 6 are off, and the highlight sits on 3.
			Assert.True(Until(() => { Player.Click("Skip"); return LastScene == 5; }, 60));
			Home();
			Click("Start");
			Assert.NotNull(Shown("ContinueEnglish"));
			Assert.True(Has("Continue"));
			Click("Chapters");
			Assert.True(Has("Chapter1") && Has("Chapter2") && Has("Chapter3"));
			Assert.True(Has("Chapter4 off") && Has("Chapter5 off") && Has("Chapter6 off"));
			Assert.Equal("Chapter3", Named<UnityEngine.UI.Image>("Highlight").transform.parent.name);
			Click("Chapter2");
			Assert.True(Until(() => Words("Sie"), 5));
			Assert.Equal(3, LastScene);
			NoExceptions();
		}

		[Fact]
		public void StoryPlaysEachChapterWordByWordThenItsLevelUntilCompleted()
		{
			StartMenu();
			Click("Start");
			Assert.True(Until(() => Words("Es"), 5));
			// The second word is not there at once but comes within a second.
			Assert.False(Words("war"));
			Assert.True(Until(() => Words("war"), 1));
			Assert.True(Seek > 0);
			AudioSource music = Find<PBSceneManager>().GetComponentInChildren<AudioSource>();
			// The music fades below full volume before the level starts.
			Assert.True(Until(() => music.volume < 1, 6));
			Assert.True(Until(() => Flying, 5));
			Assert.Equal(2, LastScene);
			Assert.True(Prefs.IsChapterUnlocked(1));
			Assert.True(Until(() =>
			{
				Player.Click("Skip");
				return Prefs.GetStoryCompleted();
			}, 200));
			Assert.True(Until(() => Find<MainUIController>() != null, 5));
			Host.Frame();
			Assert.True(Has("EBook") && Has("EndlessFlyer"));
			Assert.Equal(1, LastScene);
			NoExceptions();
		}

		[Fact]
		public void EBookModePlaysTheChaptersOnlyWithTheCurtainBetween()
		{
			StartMenu();
			CompleteStory();
			Click("EBook");
			Assert.True(Enumerable.Range(1, 6).All(i => Has("Chapter" + i)));
			Click("Chapter5");
			Assert.True(Until(() => Words("dunkle"), 5));
			bool curtain = false;
			Assert.True(Until(() =>
			{
				// eBook mode never starts a level; the curtain has to appear at some point between
				// chapter 5 and chapter 6's first word.
				Assert.False(Flying);
				curtain |= BlowballCurtainController.Instance.IsPlaying();
				return Words("Und");
			}, 20));
			Assert.True(curtain);
			Assert.Equal(11, LastScene);
			// The end camera's orthographic size shrinks below 6.9 before the menu comes back.
			Assert.True(Until(() => EndCamera.MovieCamera != null && EndCamera.MovieCamera.orthographicSize < 6.9f, 10));
			Assert.True(Until(() => Find<MainUIController>() != null, 10));
			NoExceptions();
		}

		[Fact]
		public void PauseStopsStoryFlyerAndSoundResumeGoesOnSkipAndHome()
		{
			StartMenu();
			Click("Start");
			Assert.True(Until(() => Words("Es"), 5));
			Click("Pause");
			Host.Frame();
			int seek = Seek;
			Host.Run(2);
			// The seek stays put over two paused seconds and grows again after resuming.
			Assert.Equal(seek, Seek);
			Assert.True(Root.Instance.isPaused && Has("Resume") && !Has("Skip"));
			Click("Resume");
			Host.Run(1);
			Assert.True(Seek > seek);
			// Losing focus pauses the story as well.
			Player.Focus(false);
			Assert.True(Has("Resume"));
			Click("Resume");

			Assert.True(Until(() => Flying, 10));
			Player.Hold(true);
			Assert.True(Until(() => GamePlayMain.Instance.FirstTouch, 2));
			Player.Hold(false);
			Host.Run(2);
			Click("Pause");
			float position = GamePlayMain.Instance.GamePos;
			Host.Run(1);
			// Both the level's position and its audio stay frozen while paused.
			Assert.Equal(position, GamePlayMain.Instance.GamePos);
			Assert.True(PauseAudio.Paused);
			Click("Resume");
			Assert.True(Playing(() => GamePlayMain.Instance.GamePos > position, 2));
			Click("Skip");
			// Skip in chapter 1's level moves on to chapter 2, scene 3.
			Assert.True(Until(() => LastScene == 3, 10));
			Home();
			Assert.False(Root.Instance.isPaused);
			NoExceptions();
		}

		[Fact]
		public void ContinueResumesTheMovieWhereItStoppedAChosenChapterFromItsStart()
		{
			StartMenu();
			Click("Start");
			Assert.True(Until(() => Words("Es"), 5));
			Host.Run(3);
			Home();
			int seek = Seek;
			// About three seconds of playback leaves the seek between 3000 and 4000.
			Assert.InRange(seek, 3000, 4000);
			Click("Start");
			Click("Continue");
			Assert.True(Until(() => Words("Es"), 5));
			Assert.True(Seek >= seek);
			float started = Time.time;
			Assert.True(Until(() => Flying, 8));
			// Continuing past the stored point brings the level within 1 to 4.5 seconds, while a
			// chapter picked from the list starts near zero and takes longer.
			Assert.InRange(Time.time - started, 1, 4.5f);
			Host.Run(1);
			Home();
			Click("Start");
			Click("Chapters");
			Click("Chapter1");
			Assert.True(Until(() => Words("Es"), 5));
			Assert.InRange(Seek, 0, 1500);
			started = Time.time;
			Assert.True(Until(() => Flying, 10));
			Assert.True(Time.time - started > 4.5f);
			// Skipping the level also starts chapter 2 from its beginning.
			GamePlayMain.Instance.SkipLevel();
			Assert.True(Until(() => Words("Sie"), 10));
			Assert.InRange(Seek, 0, 1500);
			NoExceptions();
		}

		[Fact]
		public void MovieStartRestartsTheWordsOfAChapterThatWasWaiting()
		{
			StartMenu();
			// Loads chapter 2 alone and lets its words start before the movie does. 0.3 seconds
			// after StartMovie the first word is not back yet, and within another 0.5 it is.
			SceneManager.LoadScene("Chapter2", LoadSceneMode.Additive);
			Host.Frame();
			PBSceneManager chapter = Find<PBSceneManager>();
			chapter.GetComponentInChildren<ShowTextByWord>(true).gameObject.SetActive(true);
			Host.Run(0.4f);
			chapter.StartMovie();
			Host.Run(0.3f);
			Assert.False(Words("Sie"));
			Assert.True(Until(() => Words("Sie"), 0.5f));
		}
	}
}
