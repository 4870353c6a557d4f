// Stands in for UnityEngine's static services: Time, Random, Debug, Application, Screen, Cursor, Input, PlayerPrefs,
// Resources.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }
		static Time() { Reset(); }
		internal static void Reset()
		{
			time = 0; frameCount = 0; timeScale = 1f;
			deltaTime = unscaledDeltaTime = Engine.FrameSeconds;
			fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f;
		}
	}

	public static class Random
	{
		static System.Random _rng = new System.Random();
		public static void InitState(int seed) { _rng = new System.Random(seed); }
		/// max exclusive
		public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }
		/// max inclusive
		public static float Range(float min, float max) { return min + (float)_rng.NextDouble() * (max - min); }
		public static float value { get { return (float)_rng.NextDouble(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public enum ThreadPriority { High }

	public static class Application
	{
		public static string dataPath { get { return Engine.DataPath; } }
		/// <summary>
		/// Defaults to 30 here, whereas Unity's default is -1, meaning the platform's own frame
		/// rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// A fixed string, whereas Unity returns the version set in the project.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution { get; private set; }
		static Screen() { Reset(); }
		/// <summary>
		/// Width, height and fullScreen change at once and the refresh rate is ignored. Unity
		/// applies a new resolution only when the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { width = w; height = h; fullScreen = full; }
		internal static void Reset()
		{
			width = 1280; height = 720; fullScreen = false;
			currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		}
	}

	public enum CursorMode { Auto }

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	/// What the host sets: the mouse position; no axes are pressed.
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static float GetAxis(string axisName) { return 0f; }
	}

	/// A real key store: PlayerPrefs.json in Application.dataPath, written on every change.
	public static class PlayerPrefs
	{
		internal class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		internal static Store _store;
		static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }
		static Store S {
			get {
				if (_store == null)
					_store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
				return _store;
			}
		}
		public static void SetInt(string key, int value) { S.strings.Remove(key); S.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { S.ints.Remove(key); S.strings[key] = value; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return S.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented)); }
	}

	/// Caught by the game's file code; nothing here throws it.
	public class UnityException : Exception { }

	/// Reads the copy of src/Resources beside the built assembly.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			// Only a .json file under Resources is read, and only as a TextAsset. For any other T
			// the "as" cast gives null, where Unity would load an asset of that type.
			return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
		}
	}

	public class TextAsset : Object
	{
		public readonly string text;

		public TextAsset(string text) { this.text = text; }
	}
}
