/*
 * Checks three rules: the obstacle layer's four spawn modes, the fallback of the language lookup
 * and how it outlives the prefs object, and prefs keys that depend on both name and password.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Pusteblume.Tests
{
	/// <summary>Rules the game rests on: the dandelion patterns, the texts' language, the prefs keys.</summary>
	public class RuleTests : GameTest
	{
		[Fact]
		public void ObstacleLayerSpawnsLinesZigzagsSolosAndGroups()
		{
			StartMenu();
			Root.Instance.spawnMode = ObstacleLayer.SpawnMode.line;
			StartStoryFlyer();
			// Holds each dandelion once, with its streak number, height and the frame it was first
			// seen.
			var seen = new Dictionary<Dandelion, (int streak, float y, int frame)>();
			List<(int streak, float y, int frame)> Spawned(ObstacleLayer.SpawnMode mode)
			{
				// the line on its way when the mode changes keeps its mode
				Root.Instance.spawnMode = mode;
				// The highest streak already in play, or -1 if there is none, so lines still
				// running from the previous mode can be dropped at the end.
				int before = Object.FindObjectsOfType<Dandelion>().Select(d => d.streakNum).DefaultIfEmpty(-1).Max();
				Playing(() => false, 3);
				seen.Clear();
				Playing(() =>
				{
					foreach (Dandelion d in Object.FindObjectsOfType<Dandelion>().Where(d => !seen.ContainsKey(d)))
					{
						seen[d] = (d.streakNum, d.transform.position.y, Host.FrameCount);
					}
					return false;
				}, 12);
				// Streak -1 marks a dandelion outside any line; a higher streak than before marks
				// a line of the new mode.
				return seen.Values.Where(d => d.streak == -1 || d.streak > before).ToList();
			}

			var lines = Spawned(ObstacleLayer.SpawnMode.line).GroupBy(d => d.streak).ToList();
			Assert.True(lines.Count >= 2);
			Assert.All(lines, line => Assert.True(line.Key >= 0 && line.All(d => d.y == line.First().y)));

			var zigzags = Spawned(ObstacleLayer.SpawnMode.zigzag).GroupBy(d => d.streak).Where(z => z.Count() > 1).ToList();
			Assert.NotEmpty(zigzags);
			// Neighbours in a zigzag step exactly one unit up or down, compared to three decimals.
			Assert.All(zigzags, z => Assert.All(z.Zip(z.Skip(1)), pair => Assert.Equal(1, System.Math.Abs(pair.First.y - pair.Second.y), 3)));

			var solos = Spawned(ObstacleLayer.SpawnMode.solo);
			Assert.True(solos.Count >= 2);
			Assert.All(solos, d => Assert.Equal(-1, d.streak));
			// Solos come one per frame, while groups below put two or more into a frame.
			Assert.All(solos.GroupBy(d => d.frame), frame => Assert.Single(frame));

			var groups = Spawned(ObstacleLayer.SpawnMode.group);
			Assert.All(groups, d => Assert.Equal(-1, d.streak));
			Assert.All(groups.GroupBy(d => d.frame), frame => Assert.True(frame.Count() >= 2));
			NoExceptions();
		}

		[Fact]
		public void TextsFollowTheLanguageAlsoAfterTheMenuIsGone()
		{
			StartMenu();
			// With no language chosen, the third argument, English, is returned; Afrikaans falls
			// back to it too.
			Assert.Equal("en", Localisator.Localize("de", "fr", "en"));
			Prefs.SetLanguage(SystemLanguage.German);
			Assert.Equal("de", Localisator.Localize("de", "fr", "en"));
			Prefs.SetLanguage(SystemLanguage.Afrikaans);
			Assert.Equal("en", Localisator.Localize("de", "fr", "en"));
			Prefs.SetLanguage(SystemLanguage.French);
			Object.Destroy(Prefs.gameObject);
			Host.Frame();
			// Destroy takes effect only after the frame, and Unity's overloaded equality then
			// reports the component as null.
			Assert.True(Prefs == null);
			Assert.Equal("fr", Localisator.Localize("de", "fr", "en"));
		}

		[Fact]
		public void PrefsKeysAreTheSameForTheSameNameAndDifferForOthers()
		{
			// The same name and password give the same key, changing either gives another, and the
			// name does not appear in the result.
			string key = Encryption.EncryptString("hs0", "pass");
			Assert.Equal(key, Encryption.EncryptString("hs0", "pass"));
			Assert.NotEqual(key, Encryption.EncryptString("hs1", "pass"));
			Assert.NotEqual(key, Encryption.EncryptString("hs0", "other"));
			Assert.DoesNotContain("hs0", key);
		}
	}
}
