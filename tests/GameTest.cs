using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Pusteblume.Example;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pusteblume.Tests
{
	/// <summary>Each test starts from nothing, on an English machine: the stand-in is static, so tests run one at a time.</summary>
	public abstract class GameTest
	{
		protected GameTest()
		{
			// The expected strings are the English ones, so the UI culture is fixed before any
			// scene starts.
			CultureInfo.CurrentUICulture = new CultureInfo("en-US");
			Host.Reset(1);
			Host.Log = TextWriter.Null;
		}

		protected static PusteblumePrefs Prefs => PusteblumePrefs.Instance;

		protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

		/// <summary>The component of that object name in the loaded scenes, active or not.</summary>
		protected static T Named<T>(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
			.SelectMany(t => t.GetComponentsInChildren<T>(true)).First(c => ((Component)(object)c).name == name);

		/// <summary>The splash fades into the start menu.</summary>
		protected static void StartMenu()
		{
			Player.StartGame();
			Assert.True(Host.RunUntil(() => Find<MainUIController>() != null, 5));
			Host.Run(0.5f);
		}

		protected static void CompleteStory()
		{
			Prefs.SetStoryCompleted(true);
			MainUIController.Instance.SetStateUI();
		}

		/// <summary>
		/// Player.Click gives null when it hit the button, so a missing or hidden button fails
		/// here.
		/// </summary>
		protected static void Click(string name) => Assert.Null(Player.Click(name));

		protected static bool Until(Func<bool> condition, float seconds = 30) => Host.RunUntil(condition, seconds);

		/// <summary>Runs until the condition holds, tapping "continue" on any tutorial on the way.</summary>
		protected static bool Playing(Func<bool> condition, float seconds) => Host.RunUntil(() => Player.Click("Continue") != null && condition(), seconds);

		/// <summary>
		/// Shown text lines read "Name: text". "TitleEnglish: Dandelion" gives "Dandelion"; a name
		/// not on screen gives null.
		/// </summary>
		protected static string Shown(string name) => Player.Show().FirstOrDefault(line => line.StartsWith(name + ": "))?.Substring(name.Length + 2);

		protected static bool Has(string button) => Player.Show().Contains("[" + button + "]");

		protected static bool Flying => Flyer.Instance != null && Flyer.Instance.FlyerRunning;

		/// <summary>Starts the endless flyer from the menu, after the story, and gives the first touch.</summary>
		protected static void StartEndlessFlyer()
		{
			StartMenu();
			CompleteStory();
			Click("EndlessFlyer");
			Assert.True(Until(() => Flying, 10));
			FirstTouch();
		}

		/// <summary>From the menu into chapter 1, skipped, to its flyer level, and the first touch.</summary>
		protected static void StartStoryFlyer()
		{
			StartMenu();
			Click("Start");
			Assert.True(Until(() => Player.Show().Contains("Black: Es"), 10));
			Click("Skip");
			Assert.True(Until(() => Flying, 5));
			Host.Run(1.1f);
			FirstTouch();
		}

		/// <summary>The flight waits for the player's first touch.</summary>
		protected static void FirstTouch()
		{
			Player.Hold(true);
			Assert.True(Until(() => GamePlayMain.Instance.FirstTouch, 3));
			Player.Hold(false);
		}

		/// <summary>The player's hand in a flight: holds the screen while the next dandelion is above the witch.</summary>
		protected static void FlyToDandelions(float seconds)
		{
			// One pass per frame, so the hold follows the witch frame by frame.
			for (float t = 0; t < seconds; t += Host.FrameTime)
			{
				Player.Click("Continue");
				Transform witch = WitchController.Instance.transform;
				Dandelion next = UnityEngine.Object.FindObjectsOfType<Dandelion>()
					.Where(d => d.transform.position.x > witch.position.x - 0.3f)
					.OrderBy(d => d.transform.position.x).FirstOrDefault();
				// With no dandelion ahead, the hold keeps the witch near y = 0.
				Player.Hold(next == null ? witch.position.y < 0 : next.transform.position.y > witch.position.y);
				Host.Frame();
			}
			// Released, so the next step doesn't start with the screen held.
			Player.Hold(false);
		}

		protected static void NoExceptions() => Assert.Empty(Host.Exceptions);
	}
}
