// Stand-in for the Unity engine: Application (levels, paths), PlayerPrefs (JSON file), Debug (console), Screen, SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
	}
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback logCallback;
		public static event LogCallback logMessageReceived;
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		internal static void Report(string message, string stack, LogType type)
		{
			if (logCallback != null) logCallback(message, stack, type);
			if (logMessageReceived != null) logMessageReceived(message, stack, type);
		}

		static readonly List<string> levels = new List<string>();
		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; }
		public static bool isLoadingLevel { get { return false; } }
		// Unity numbers levels by the build settings, which are not here: a level gets its number when first loaded.
		internal static void SetLevel(string name)
		{
			// Numbers follow first-load order: loading "Menu", then "Game", then "Menu" again
			// gives loadedLevel 0, 1, then 0.
			if (!levels.Contains(name)) levels.Add(name);
			loadedLevelName = name;
			loadedLevel = levels.IndexOf(name);
		}
		internal static void ResetLevel() { loadedLevelName = ""; loadedLevel = 0; levels.Clear(); }
		public static void LoadLevel(string name) { Frames.LoadLevel(name); }
		public static void LoadLevel(int index)
		{
			// Only levels already loaded by name in this run have an index here, so an index that
			// Unity's build settings would accept can still fail and log an error.
			if (index >= 0 && index < levels.Count) Frames.LoadLevel(levels[index]);
			else Debug.LogError("Level " + index + " couldn't be loaded");
		}

		/// <summary>
		/// Always Android here, whatever machine runs it, where Unity reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage l;
				// Unity reports the device's language; here the first word of the current UI
				// culture's English name is parsed, so "English (United Kingdom)" gives English,
				// and a first word that names no member gives Unknown.
				return Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
			}
		}

		// GAME_DATA_PATH (read each time), else <temp>/game-data; created on demand.
		public static string persistentDataPath { get { return Folder("GAME_DATA_PATH", "game-data"); } }
		// On Android this is the package archive: GAME_APP_DATA_PATH may name such a file; else a folder of its own.
		public static string dataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_APP_DATA_PATH");
				return !string.IsNullOrEmpty(p) && File.Exists(p) ? p : Folder("GAME_APP_DATA_PATH", "game-app");
			}
		}
		static string Folder(string variable, string fallback)
		{
			string p = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), fallback);
			Directory.CreateDirectory(p);
			return p;
		}

		/// <summary>
		/// OpenURL and Quit only write a log line; Unity opens the address and ends the player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	// Values live in memory; Save() writes them to PlayerPrefs.json under persistentDataPath. They are read again
	// from that file when persistentDataPath changes and after Frames.Reset() (unsaved values are lost, as in a crash).
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;

		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				string file = File;
				if (file == loadedFrom) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (System.IO.File.Exists(file))
					foreach (var p in JObject.Parse(System.IO.File.ReadAllText(file)).Properties())
						values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
							: p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
				return values;
			}
		}
		internal static void Forget() { loadedFrom = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void Save()
		{
			var o = new JObject();
			foreach (var p in Values) o[p.Key] = JToken.FromObject(p.Value);
			System.IO.File.WriteAllText(File, o.ToString());
		}
	}

	// Writes to the console (stdout) with a prefix, and to Application's log callbacks.
	public sealed class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		static void Write(LogType type, string prefix, object message, string stack = "")
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text);
			Application.Report(text, stack, type);
		}
		public static void Log(object message) { Write(LogType.Log, "[Log] ", message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, "[Warning] ", message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, "[Error] ", message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "[Exception] ", exception, exception.StackTrace ?? ""); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}

	public sealed class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 800 here, where Unity gives the current screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 800; } }
	}

	public sealed class SystemInfo
	{
		// Stable per machine and user, in the 40-hex-digit form Unity gives.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha = System.Security.Cryptography.SHA1.Create())
					return string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
			}
		}
	}

	public sealed class Profiler
	{
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}
}
