/*
 * Fills a fresh prefs component with 25 named scores, 10 to 250, and checks that after reloading
 * only the best twenty are kept, from the top down.
 */
using UnityEngine;
using Xunit;

namespace Pusteblume.Tests
{
	public class PrefsTest : GameTest
	{
		[Fact]
		public void HighscoresKeepTheTwentyBestInOrderWithTheirNames()
		{
			PusteblumePrefs prefs = new GameObject("Prefs").AddComponent<PusteblumePrefs>();
			Assert.Equal(0, prefs.WillScoreComeInHighScore(0));
			for (int i = 1; i <= 25; i++)
			{
				prefs.AddScore(i * 10, "P" + i);
			}
			// 55 misses the twentieth place, held by 60, so it gets -1, while 240 would land at
			// index 1.
			Assert.Equal(-1, prefs.WillScoreComeInHighScore(55));
			Assert.Equal(1, prefs.WillScoreComeInHighScore(240));
			Assert.Equal(0, prefs.WillScoreComeInHighScore(250));

			prefs.LoadPlayerPrefs();
			Assert.Equal(250, prefs.GetHighScores()[0]);
			Assert.Equal("P25", prefs.GetHighScoreNames()[0]);
			Assert.Equal(60, prefs.GetHighScores()[19]);
			Assert.Equal("P6", prefs.GetHighScoreNames()[19]);
		}
	}
}
