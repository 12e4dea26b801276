/*
 * Drives the game through Host and Player the way a player would, and checks the flyer: the
 * witch's movement, dandelion collection and streaks, level end and extra lives, game over with
 * the highscore entry, tutorials and visual effects. Each test starts from the state GameTest's
 * constructor resets and reaches a flight through StartStoryFlyer or StartEndlessFlyer. Time moves
 * only through Host.Frame, Host.Run and the Until, Playing and FlyToDandelions loops, so each
 * check reads the state after a known stretch of frames. Objects are found by type or by name in
 * the loaded scenes, and screen text through Player.Show.
 */
using System.Collections.Generic;
using System.Linq;
using Pusteblume.Example;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pusteblume.Tests
{
	/// <summary>The flyer: story levels, streaks, the endless flyer, game over and highscores, tutorials and effects, and the rules they rest on.</summary>
	public class FlyerTests : GameTest
	{
		static Transform Witch => WitchController.Instance.transform;
		static Animation WitchAnimation => Named<Animation>("WitchAnim");
		static int Points => Counter.Instance.GetPoints();
		/// <summary>
		/// Null-checked first, so this can be polled before any game-over UI exists without
		/// throwing.
		/// </summary>
		static bool GameOver => GameOverUI.Instance != null && GameOverUI.Instance.IsActive();

		/// <summary>The next obstacle that comes, moved to this place (as if the player flew into it).</summary>
		static void HitAnObstacle(Vector3 at)
		{
			GameObject obstacle = null;
			// Playing clicks Continue while a tutorial shows and tests the condition only on
			// frames without one, so a tutorial can't stall the search; the test fails if no
			// negative GamePlayObject tagged Obstacle appears within 30 seconds.
			Assert.True(Playing(() => (obstacle = UnityEngine.Object.FindObjectsOfType<GamePlayObject>()
				.Where(o => o.ObjectClass == ObjectClass.negative && o.tag == "Obstacle").Select(o => o.gameObject).FirstOrDefault()) != null, 30));
			obstacle.transform.position = at;
			// One frame lets the collision at the new place take effect before the caller checks
			// points, lives or tints.
			Host.Frame();
		}

		[Fact]
		public void WitchRisesSinksLoopsSlowsAndCollectsDandelions()
		{
			StartStoryFlyer();
			float y = Witch.position.y;
			// Holding for half a second must lift the witch by more than 0.3 and tilt her nose up
			// (rotation z above 0.05).
			Player.Hold(true);
			Host.Run(0.5f);
			Assert.True(Witch.position.y > y + 0.3f);
			Assert.True(Witch.rotation.z > 0.05f);
			y = Witch.position.y;
			// The camera zoom is read while rising; after two seconds of sinking, orthographicSize
			// must be smaller.
			float zoom = Find<Flyer>().GetCamera().orthographicSize;
			Player.Hold(false);
			Host.Run(2);
			Assert.True(Witch.position.y < y);
			Assert.True(Find<Flyer>().GetCamera().orthographicSize < zoom);
			Player.Key(KeyCode.RightArrow);
			Assert.True(WitchAnimation.IsPlaying("Hero_Looping_Swipe"));
			// Once the loop animation has ended, the speed factor must be back at 1.
			Assert.True(Until(() => !WitchAnimation.isPlaying && WitchController.Instance.SpeedFactor == 1, 3));
			// A swipe with false halves the speed factor; it still reads 0.5 after 2.3 seconds and
			// must be 1 again within the next second.
			Player.Swipe(false);
			Assert.Equal(0.5f, WitchController.Instance.SpeedFactor);
			Host.Run(2.3f);
			Assert.Equal(0.5f, WitchController.Instance.SpeedFactor);
			Assert.True(Until(() => WitchController.Instance.SpeedFactor == 1, 1));
			Player.Swipe(true);
			Assert.True(WitchAnimation.IsPlaying("Hero_Looping_Swipe"));

			// After 40 seconds of steering toward dandelions there is one Follower per full 10
			// points, e.g. 27 points give 2 followers.
			FlyToDandelions(40);
			Assert.True(Points >= 10);
			Assert.Equal(Points / 10, UnityEngine.Object.FindObjectsOfType<Follower>().Length);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<GamePlayObject>(), o => o.ObjectClass == ObjectClass.negative);
			int points = Points;
			// A hit costs exactly 10 points and starts the camera shake.
			HitAnObstacle(Witch.position);
			Assert.Equal(points - 10, Points);
			Assert.True(Named<Animation>("MainCamera").IsPlaying("CameraShake"));
			NoExceptions();
		}

		[Fact]
		public void HillsLiftTheWitchAndBoostsPushHer()
		{
			StartMenu();
			// A saved game at scene 4 makes Start offer Continue, which leads into a flight where
			// hills appear.
			Prefs.PlayedOnce = true;
			Prefs.SetLastScene(4);
			MainUIController.Instance.SetStateUI();
			Click("Start");
			Click("Continue");
			Assert.True(Until(() => Flying, 10));
			Host.Run(1.1f);
			FirstTouch();
			Hill hill = null;
			Assert.True(Playing(() => (hill = Find<Hill>()) != null, 60));
			float y = Witch.position.y;
			// Hills scroll, so the hill is put back under the witch on every frame; within 2
			// seconds she must rise more than 0.5.
			Assert.True(Playing(() => { hill.transform.position = Witch.position; return Witch.position.y > y + 0.5f; }, 2));
			// Moved far ahead so the hill can't lift or carry the witch while the boost is
			// measured.
			hill.transform.position = new Vector3(30, 0, 0);
			BoostTrigger boost = null;
			// Only a boost outside any hill, so the speed gain comes from the boost alone.
			Assert.True(Playing(() => (boost = Find<BoostTrigger>()) != null && boost.GetComponentInParent<Hill>() == null, 60));
			float speed = WitchController.Instance.CurrentSpeed;
			boost.transform.position = Witch.position;
			Host.Run(0.2f);
			Assert.True(WitchController.Instance.CurrentSpeed > speed + 5);
			NoExceptions();
		}

		[Fact]
		public void AWholeLineCollectedIsAPerfectStreak()
		{
			StartMenu();
			// Set before the level starts so that the spawner lays dandelions out in lines.
			Root.Instance.spawnMode = ObstacleLayer.SpawnMode.line;
			StartStoryFlyer();
			// Each check flies one frame's worth; the success sound marks a whole line collected.
			Assert.True(Host.RunUntil(() => { FlyToDandelions(Host.FrameTime); return SoundManager.Instance.isPlayingSuccess; }, 60));
			Assert.True(WitchController.Instance.Invincible);
			Assert.True(Until(() => Named<Transform>("PlayerImage").localScale.x > 1, 2));
			NoExceptions();
		}

		[Fact]
		public void StreaksBreakWhenADandelionIsMissedOrHit()
		{
			StartStoryFlyer();
			var prefab = Resources.Load<GameObject>("Obstacles/11_Dandelion");
			// Puts a dandelion at x = 20 and registers it with StreakContainer under the given
			// streak number.
			Dandelion Spawn(int streak, float y)
			{
				Dandelion d = Object.Instantiate(prefab).GetComponent<Dandelion>();
				d.transform.position = new Vector3(20, y, 0);
				d.streakNum = streak;
				StreakContainer.Instance.AddToStreak(d);
				return d;
			}
			float Blue(Dandelion d) => d.GetComponentInChildren<SpriteRenderer>().color.b;
			StreakContainer streaks = StreakContainer.Instance;

			Dandelion[] line = { Spawn(50, 3), Spawn(50, 3), Spawn(50, 3) };
			// IsStreak gives 0 for a member of an unbroken streak, 1 for its last member and -1
			// once the streak is broken.
			Assert.Equal(0, streaks.IsStreak(line[0]));
			// Streak members are tinted to a blue channel of 125/255, compared to three decimals.
			Assert.Equal(125 / 255f, Blue(line[2]), 3);
			Assert.Equal(0, streaks.IsStreak(line[1]));
			Assert.Equal(1, streaks.IsStreak(line[2]));

			Dandelion[] missed = { Spawn(51, 4), Spawn(51, 4) };
			Assert.Equal(0, streaks.IsStreak(missed[0]));
			// Marks the witch as inside streak 51, as if its first dandelion had been collected.
			WitchController.Instance.inStreak = 51;
			// Putting the second dandelion just above the DandelionDestroyer counts as missing it,
			// which resets the witch's streak to -1 and breaks streak 51.
			missed[1].transform.position = Find<DandelionDestroyer>().transform.position + new Vector3(0, 1, 0);
			Host.Frame();
			Assert.Equal(-1, WitchController.Instance.inStreak);
			Assert.Equal(-1, streaks.IsStreak(missed[1]));

			Dandelion[] hit = { Spawn(52, 2), Spawn(52, 2) };
			Assert.Equal(0, streaks.IsStreak(hit[0]));
			Assert.Equal(125 / 255f, Blue(hit[1]), 3);
			HitAnObstacle(hit[1].transform.position);
			// Breaking the streak by a hit restores the blue channel to 1.
			Assert.Equal(1f, Blue(hit[1]));
			Assert.Equal(-1, streaks.IsStreak(hit[1]));

			// A dandelion with streak -1 belongs to no streak; destroying it must leave streak 53
			// intact.
			Dandelion solo = Spawn(-1, 1);
			Dandelion[] other = { Spawn(53, 1), Spawn(53, 1) };
			streaks.DestroyStreak(solo, true);
			Assert.Equal(0, streaks.IsStreak(other[0]));
			Assert.Equal(1, streaks.IsStreak(other[1]));
			Assert.Equal(-1, streaks.IsStreak(solo));
		}

		[Fact]
		public void LevelEndsAtOneHundredPointsEndlessGivesALifeEveryHundred()
		{
			StartStoryFlyer();
			// In a story level 100 dandelions end it: the flyer stops, the big loop plays, the
			// fader passes half opacity and scene 3 is saved.
			for (int i = 0; i < 100; i++)
			{
				WitchController.Instance.AddDandelion();
			}
			Assert.False(Flyer.Instance.FlyerRunning);
			Assert.True(Until(() => WitchAnimation.IsPlaying("Hero_Looping_Big"), 2));
			Assert.True(Until(() => Find<Flyer>().m_SceneFader.GetComponent<SpriteRenderer>().color.a > 0.5f, 10));
			Assert.True(Until(() => Prefs.GetLastScene() == 3, 10));

			Host.Reset(1);
			StartEndlessFlyer();
			Assert.True(Playing(() => Counter.Instance != null, 3));
			// The endless flyer starts with 3 lives.
			Assert.Equal(3, Flyer.Instance.curLifes);
			float speed = WitchController.Instance.CurrentSpeed;
			for (int i = 0; i < 100; i++)
			{
				WitchController.Instance.AddDandelion();
			}
			// In endless mode 100 dandelions don't end the flight; they add a life, play the
			// triumph animation, lower the spawn rate below 2 and, after 1.1 seconds, raise the
			// speed.
			Assert.True(Flyer.Instance.FlyerRunning);
			Assert.Equal(4, Flyer.Instance.curLifes);
			Assert.True(WitchAnimation.IsPlaying("Hero_Triumph"));
			Assert.True(Root.Instance.SpawnRate < 2);
			Host.Run(1.1f);
			Assert.True(WitchController.Instance.CurrentSpeed > speed);
			// Two more hundreds give only one more life: from 3 lives, three hundreds end at 5,
			// not 6, with five life icons shown.
			for (int hundred = 2; hundred <= 3; hundred++)
			{
				for (int i = 0; i < 100; i++)
				{
					WitchController.Instance.AddDandelion();
				}
				Host.Run(1.1f);
			}
			Assert.Equal(5, Flyer.Instance.curLifes);
			Assert.Equal(5, Enumerable.Range(1, 5).Count(i => Shown("Life" + i) != null));
		}

		[Fact]
		public void EndlessFlyerCostsALifeAnObstacleUntilGameOver()
		{
			StartEndlessFlyer();
			Assert.True(Flyer.Instance.Endless);
			Assert.True(Playing(() => Shown("Life3") != null, 3));
			Assert.Null(Shown("Life4"));
			// One hit costs one life.
			HitAnObstacle(Witch.position);
			Assert.Equal(2, Flyer.Instance.curLifes);
			// With no steering after this, the flight runs into obstacles until game over, within
			// 300 seconds.
			Assert.True(Playing(() => GameOver, 300));
			Assert.Equal(0, Flyer.Instance.curLifes);
			Assert.Equal("Your flight is | over.", Shown("FlightIsOver"));
			NoExceptions();
		}

		[Fact]
		public void AScoreThatMakesTheListGetsTheNameFieldAndBackGoesHome()
		{
			StartMenu();
			// The last name typed is stored under a key encrypted with Prefs.pass and is offered
			// again in the name field.
			PlayerPrefs.SetString(Encryption.EncryptString("HsLastInputName", Prefs.pass), "Lea");
			// A single score of 1000 puts the new, lower score in second place.
			Prefs.AddScore(1000, "Max");
			Host.Frame();
			CompleteStory();
			Click("EndlessFlyer");
			Assert.True(Until(() => Flying, 10));
			FlyToDandelions(20);
			// The OK button appears only when the score enters the list and asks for a name.
			Assert.True(Playing(() => Has("OK"), 300));
			int points = Points;
			Assert.True(points > 0);
			Assert.Equal("Max", Shown("Name1"));
			Assert.Equal("Lea", Shown("Name2"));
			Assert.Equal(points.ToString(), Shown("Score2"));
			Assert.True(Has("Back off"));
			// Player.Type returns null when the field could be typed into.
			Assert.Null(Player.Type("Name2", "Anna"));
			Click("OK");
			Host.Frame();
			// OK saves the typed name with the score at index 1 and stores it as the last name
			// typed.
			Assert.Equal("Anna", Prefs.GetHighScoreNames()[1]);
			Assert.Equal(points, Prefs.GetHighScores()[1]);
			Assert.Equal("Anna", PlayerPrefs.GetString(Encryption.EncryptString("HsLastInputName", Prefs.pass)));
			Assert.True(Until(() => Has("Back"), 2));
			Click("Back");
			Assert.True(Until(() => Find<MainUIController>() != null, 5));
			NoExceptions();
		}

		[Fact]
		public void AScoreOutsideTheListShowsYourScoreAndReplayFliesAgain()
		{
			StartMenu();
			// Twenty scores of 1000 fill the list, so any score below 1000 stays outside it.
			for (int i = 0; i < 20; i++)
			{
				Prefs.AddScore(1000, "Max");
			}
			Click("German");
			CompleteStory();
			Click("EndlessFlyer");
			Assert.True(Until(() => Flying, 10));
			// No steering after the first touch, so game over comes by itself.
			FirstTouch();
			Assert.True(Playing(() => Shown("YourScore") != null && Has("Replay"), 300));
			Assert.Equal("Deine Punktzahl:", Shown("YourName"));
			Assert.Equal(Points.ToString(), Shown("YourScore"));
			// Without a place in the list there is no name entry and so no OK.
			Assert.False(Has("OK"));
			Click("Replay");
			// Replay must start a new flight with 3 lives and the game-over screen gone.
			Assert.True(Until(() => Flying && Flyer.Instance.curLifes == 3 && !GameOver, 10));
			NoExceptions();
		}

		[Fact]
		public void EachTutorialShowsOnceAndTheGameWaitsForContinue()
		{
			StartStoryFlyer();
			Assert.True(Until(() => Shown("Tutorial") != null, 20));
			Assert.StartsWith("Hold the screen", Shown("Tutorial"));
			// The tutorial pauses play: GamePos stays the same for a whole second until Continue.
			Assert.True(GamePlayMain.Instance.m_Pause);
			float position = GamePlayMain.Instance.GamePos;
			Host.Run(1);
			Assert.Equal(position, GamePlayMain.Instance.GamePos);
			Click("Continue");
			Host.Run(0.5f);
			Assert.True(GamePlayMain.Instance.GamePos > position);
			Assert.False(Prefs.ShowTutorial(Tutorial.TouchToFly));
			var shown = new HashSet<string> { "TouchToFly" };
			Assert.True(Until(() =>
			{
				string text = Shown("Tutorial");
				if (text != null)
				{
					// Records which of the first six Tutorial values has its panel ("<name>Panel")
					// active, then continues past it.
					shown.Add(Enumerable.Range(0, 6).Select(i => (Tutorial)i).First(t => Named<Transform>(t + "Panel").gameObject.activeSelf).ToString());
					Click("Continue");
				}
				return shown.Contains("AvoidObstacles") && shown.Contains("Boost");
			}, 120));
			// Each tutorial seen is marked as shown, so it won't appear again.
			Assert.All(new[] { Tutorial.TouchToFly, Tutorial.AvoidObstacles, Tutorial.Boost }, t => Assert.False(Prefs.ShowTutorial(t)));
			NoExceptions();
		}

		[Fact]
		public void EffectsFollowTheFlight()
		{
			StartMenu();
			Click("Start");
			// Start plays the blowball curtain, then the chapter's text, which Skip jumps over.
			Assert.True(Until(() => BlowballCurtainController.Instance.IsPlaying(), 5));
			Assert.True(Until(() => Player.Show().Contains("Black: Es"), 10));
			Click("Skip");
			Assert.True(Until(() => Flying, 5));
			// Once flying, the scene fader is fully transparent.
			Assert.Equal(Color.clear, Find<Flyer>().m_SceneFader.GetComponent<SpriteRenderer>().color);
			Player.Hold(true);
			Host.Run(0.2f);
			FlyToDandelions(20);
			// The smoke trail keeps 10 points while flying.
			Assert.Equal(10, Find<SmokeTrailRenderer>().GetComponent<LineRenderer>().positionCount);
			EffectScaler effect = Find<EffectScaler>();
			Assert.NotNull(effect);
			Assert.True(effect.GetComponentInChildren<ParticleSystem>().emission.rateOverTime.constantMax >= 5);
			Assert.NotNull(Named<SpriteRenderer>("Sky1").sprite);
			Assert.True(Named<SpriteRenderer>("Sky1").transform.position.x < 0);
			SpriteRenderer[] pieces = ScrollingBackground.Instance.GetComponentsInChildren<SpriteRenderer>();
			Assert.Equal(2, pieces.Length);
			float x = pieces[0].transform.position.x;
			Host.Run(1);
			// Unity's bool conversion of pieces[0] makes a destroyed piece fail the assert instead
			// of throwing.
			Assert.True(pieces[0] && pieces[0].transform.position.x < x);
			NoExceptions();
		}
	}
}
