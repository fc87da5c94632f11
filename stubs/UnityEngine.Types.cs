// Stand-in for the Unity engine (namespace UnityEngine), the plain types the game's scripts use: vectors,
// time, logging, input, application paths, PlayerPrefs, random numbers, camera and screen, and the
// components that keep what is set on them (audio, animator, particles, collider). Nothing is drawn,
// played or fetched.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object o) { return o is Rect r && this == r; }
		public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Always 0.02 seconds, the fixed frame step of Host, while Unity reports the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime { get { return Host.FrameTime; } }
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		// max is excluded, as in Unity.
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }

		public static void LogException(Exception e)
		{
			Host.Errors.Add(e);
			Console.Error.WriteLine("exception: " + e);
		}
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		/// <summary>
		/// Always false, as no input exists here; Unity reports whether the key was released this
		/// frame.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public enum RuntimePlatform { WindowsEditor, LinuxPlayer, Android }

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static string streamingAssetsPath = "StreamingAssets";
		public static string dataPath = ".";
		public static bool quitRequested;
		/// <summary>
		/// Always LinuxPlayer, whereas Unity gives the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void Quit() { quitRequested = true; }
	}

	// Keeps its keys in a file in Application.persistentDataPath, written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload() { values = null; }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 720 by 1280, unlike Unity, which gives the current screen size in pixels.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float orthographicSize = 1f;

		public static Camera main
		{
			get
			{
				// Returns the first enabled Camera on an active object and ignores tags, unlike
				// Unity, which looks for an enabled camera tagged MainCamera.
				foreach (GameObject go in Host.objects)
					if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && cam.enabled)
						return cam;
				return null;
			}
		}

		// World and screen points are the same here.
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public static class ScreenCapture
	{
		/// <summary>
		/// Gives a blank texture named Screenshot; Unity reads the rendered screen's pixels.
		/// </summary>
		public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D { name = "Screenshot" }; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake;
		public bool isPlaying;
		public AudioClip lastOneShot;
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
	}

	public class Animator : Behaviour
	{
		public string stateName;
		public void Play(string stateName) { this.stateName = stateName; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public class BoxCollider : Behaviour { }

	// Fetches nothing: its texture stays blank.
	public class WWW
	{
		public readonly string url;
		public WWW(string url) { this.url = url; }
		public Texture2D texture { get { return new Texture2D { name = url }; } }
	}

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class ExecuteInEditMode : Attribute { }
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip }
	public enum VideoAudioOutputMode { AudioSource }

	public class VideoClip : Object { }

	// Plays nothing: it keeps what is set on it.
	public class VideoPlayer : Behaviour
	{
		public bool isLooping;
		public bool playOnAwake;
		public VideoSource source;
		public VideoClip clip;
		public VideoAudioOutputMode audioOutputMode;
		public AudioSource targetAudioSource;
		public bool isPrepared;
		public bool isPlaying;
		public double time;
		public Texture texture { get { return new Texture { name = clip != null ? clip.name : "video" }; } }
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { targetAudioSource = source; }
		/// <summary>
		/// Marks the player prepared at once; Unity prepares asynchronously.
		/// </summary>
		public void Prepare() { isPrepared = true; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
