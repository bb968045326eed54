// Stand-in for Unity's runtime services (Time, Application, Debug, PlayerPrefs, JsonUtility,
// Input, Screen) and for the device and service calls (Handheld, Social, StaticBatchingUtility,
// Gizmos), written from what the game calls: device and service calls only print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");

		/// <summary>The save folder; the host and tests may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set => dataPath = value;
		}

		/// <summary>False: this is a player, so the game takes its device paths.</summary>
		public static bool isEditor => false;

		public static void OpenURL(string url) => Engine.Print("OpenURL: " + url);
	}

	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static void Log(object message) => Engine.Print("Log: " + message);
		public static void LogError(object message) => Engine.Print("Error: " + message);
	}

	/// <summary>Kept in a file in persistentDataPath, written at each change.</summary>
	public static class PlayerPrefs
	{
		static string loadedFrom;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (loadedFrom != file)
				{
					loadedFrom = file;
					values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void SetInt(string key, int value) => Set(key, value.ToString());
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
		public static void Save() => File.WriteAllText(loadedFrom ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
	}

	/// <summary>Public fields to JSON and back.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json)
		{
			try { return JsonSerializer.Deserialize<T>(json, options); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}
	}

	/// <summary>One touch (or mouse button), set by the host between frames.</summary>
	public static class Input
	{
		static bool held, wasHeld, down;
		public static Vector3 mousePosition { get; private set; }

		public static void SetTouch(bool touching, Vector3 position)
		{
			held = touching;
			mousePosition = position;
		}

		internal static void NewFrame()
		{
			down = held && !wasHeld;
			wasHeld = held;
		}

		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}

	public static class Handheld
	{
		public static void Vibrate() => Engine.Print("Vibrate");
	}

	public static class Social
	{
		public static void ShowLeaderboardUI() => Engine.Print("Social: show leaderboard");

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Engine.Print("Social: report score " + score + " to " + board);
			callback?.Invoke(true);
		}
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject root) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
}

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
	/// <summary>A load happens at the end of the frame and calls the scene builder of the host.</summary>
	public static class SceneManager
	{
		public static void LoadScene(int index) => Engine.pendingLoad = true;
	}
}
