// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): a sign-in service that is
// not rebuilt here. Its user is never signed in (Authenticate answers false) and a reported score answers false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public sealed class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => this;
		public bool authenticated => false;

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("PlayGamesPlatform: sign-in is not available here");
			callback(false);
		}

		public void ReportScore(long score, string board, Action<bool> callback) => callback(false);

		public void ShowLeaderboardUI(string leaderboardId) => Debug.Log("PlayGamesPlatform: leaderboard " + leaderboardId);
	}
}
