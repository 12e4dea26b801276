// Stand-in for Unity's runtime statics: Time, Input, Screen, Application, Debug, PlayerPrefs, Resources,
// AudioListener and Social (with UnityEngine.SocialPlatforms). Values are set by StandIn.Host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using StandIn;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { None, LeftArrow, RightArrow }

	public static class Input
	{
		static readonly List<Touch> s_touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static bool s_mouse;

		public static int touchCount => s_touches.Count;
		public static Touch GetTouch(int index) => s_touches[index];
		/// <summary>
		/// Only button 0 is ever held here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && s_mouse;
		public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);

		/// <summary>For the host: the mouse button held or not.</summary>
		public static void SetMouseButton(bool held) { s_mouse = held; }
		/// <summary>For the host: a key goes down; GetKeyDown answers true until the frame ends.</summary>
		public static void PressKey(KeyCode key) { s_keysDown.Add(key); }
		/// <summary>For the host: the touches of the coming frames (none to lift every finger).</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_touches.Clear();
			s_touches.AddRange(touches);
		}

		internal static void EndFrame() { s_keysDown.Clear(); }

		internal static void Clear()
		{
			s_touches.Clear();
			s_keysDown.Clear();
			s_mouse = false;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android }

	// Numbered as in Unity, where the first language is Afrikaans.
	public enum SystemLanguage { Afrikaans = 0, English = 10, French = 14, German = 15, Unknown = 42 }

	public static class Application
	{
		public static int targetFrameRate = -1;

		/// <summary>
		/// Only the three desktop players come out, chosen by the host system; never a mobile
		/// platform.
		/// </summary>
		public static RuntimePlatform platform =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Any language other than these three gives Unknown, while Unity names many more.
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "de": return SystemLanguage.German;
					case "fr": return SystemLanguage.French;
					case "en": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;
		public static void Log(object message) => Host.Log.WriteLine(message);
		public static void LogWarning(object message) => Host.Log.WriteLine("Warning: " + message);
		public static void LogError(object message) => Host.Log.WriteLine("Error: " + message);
		/// <summary>
		/// Only logs; Unity pauses the editor here.
		/// </summary>
		public static void Break() => Host.Log.WriteLine("Debug.Break");
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		static string s_file;

		public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) { s_values[key] = value ?? ""; }
		public static bool HasKey(string key) => s_values.ContainsKey(key);
		public static void DeleteAll() { s_values.Clear(); }

		// One line a key: key, i or s, value; tabs, newlines and backslashes escaped.
		public static void Save()
		{
			if (s_file == null)
			{
				return;
			}
			var text = new StringBuilder();
			foreach (var pair in s_values)
			{
				text.Append(Escape(pair.Key)).Append('\t').Append(pair.Value is int ? 'i' : 's').Append('\t').Append(Escape(pair.Value.ToString())).Append('\n');
			}
			File.WriteAllText(s_file, text.ToString());
		}

		internal static void Reset(string file)
		{
			s_values.Clear();
			s_file = file;
			if (file == null || !File.Exists(file))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3)
				{
					string value = Unescape(parts[2]);
					s_values[Unescape(parts[0])] = parts[1] == "i" ? (object)int.Parse(value, CultureInfo.InvariantCulture) : value;
				}
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
		static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
	}

	public static class Resources
	{
		public static Object Load(string path) => Host.LoadResource(path);
		public static T Load<T>(string path) where T : Object => Host.LoadResource(path) as T;
		/// <summary>
		/// Does nothing and returns nothing, while Unity unloads assets and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public static class Social
	{
		sealed class NoUser : ILocalUser
		{
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => callback(false);
		}

		static readonly ILocalUser s_noUser = new NoUser();

		/// <summary>The platform that signs in; none until one is activated.</summary>
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser => Active != null ? Active.localUser : s_noUser;

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null)
			{
				Active.ReportScore(score, board, callback);
			}
			else
			{
				callback(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
	}
}
