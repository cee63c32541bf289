// Stand-in for Unity: the frame loop (Engine, the host's and the tests' entry), Application, Input, Time, Screen, Cursor, PlayerPrefs, Debug, GUILayout, WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	// Not part of Unity: what the engine does between frames, driven by the host and the tests.
	public static class Engine
	{
		internal static readonly List<GameObject> Roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<AudioSource> PlayingAudio = new List<AudioSource>();
		private static bool QuitSent;
		internal static bool SceneLoadRequested;
		private static GameObject Hovered;

		public static IReadOnlyList<GameObject> RootObjects => Roots;
		internal static IEnumerable<GameObject> AllObjects => Roots.SelectMany(r => r.transform.Descendants()).Select(t => t.gameObject);
		// The labels of the GUILayout buttons drawn during the last frame.
		public static readonly List<string> GuiButtons = new List<string>();
		// The texts of the GUILayout labels drawn during the last frame.
		public static readonly List<string> GuiLabels = new List<string>();

		// One frame: Start (before the first Update), Update, OnGUI of every live MonoBehaviour; OnApplicationQuit after Application.Quit; then audio time runs and per-frame input is cleared.
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.frameCount++;
			try
			{
				Lifecycle();
			}
			finally
			{
				foreach (var source in PlayingAudio.ToList())
				{
					source.Remaining -= deltaTime;
					if (source.Remaining <= 0f && source.loop && source.clip != null && source.clip.length > 0f)
						source.Remaining += source.clip.length;
					else if (source.Remaining <= 0f)
						PlayingAudio.Remove(source);
				}
				Input.EndFrame();
				GUILayout.Pressed = null;
			}
		}

		private static void Lifecycle()
		{
			SendPointerEvents();
			foreach (var mb in Behaviours.ToList())
				if (IsLive(mb) && !mb.Started)
				{
					mb.Started = true;
					mb.Send("Start");
				}
			foreach (var mb in Behaviours.ToList())
				if (IsLive(mb) && mb.Started)
					mb.Send("Update");
			GuiButtons.Clear();
			GuiLabels.Clear();
			foreach (var mb in Behaviours.ToList())
				if (IsLive(mb) && mb.Started)
					mb.Send("OnGUI");
			if (Application.QuitRequested && !QuitSent)
			{
				QuitSent = true;
				foreach (var mb in Behaviours.ToList())
					mb.Send("OnApplicationQuit");
			}
			if (SceneLoadRequested)
			{
				SceneLoadRequested = false;
				foreach (var root in Roots.ToArray())
					if (!root.KeptOnLoad)
						Object.Destroy(root);
			}
		}

		// The UI object under the mouse (the topmost Graphic or Selectable with a pointer handler) gets enter/exit.
		private static void SendPointerEvents()
		{
			var world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			var hovered = AllObjects.LastOrDefault(g => g.activeInHierarchy && g.Components.Any(c => c is Graphic || c is Selectable) && g.Components.Any(c => c is IPointerEnterHandler || c is IPointerExitHandler)
				&& ((RectTransform)g.transform).Contains(world));
			if (hovered != Hovered)
			{
				var data = new PointerEventData();
				if (Hovered != null)
					foreach (var handler in Hovered.GetComponents<IPointerExitHandler>())
						handler.OnPointerExit(data);
				Hovered = hovered;
				if (hovered != null)
					foreach (var handler in hovered.GetComponents<IPointerEnterHandler>())
						handler.OnPointerEnter(data);
			}
		}

		private static bool IsLive(MonoBehaviour mb) => mb.gameObject.activeInHierarchy;

		// Empties the scene, PlayerPrefs in memory, input, time and what Application recorded.
		public static void Reset()
		{
			foreach (var go in AllObjects.ToList())
			{
				go.Destroyed = true;
				go.Components.ForEach(c => c.Destroyed = true);
			}
			Roots.Clear();
			Behaviours.Clear();
			PlayingAudio.Clear();
			GuiButtons.Clear();
			GuiLabels.Clear();
			GUILayout.Pressed = null;
			Input.Reset();
			PlayerPrefs.Unload();
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Application.QuitRequested = false;
			Application.OpenedUrls.Clear();
			QuitSent = false;
			SceneLoadRequested = false;
			Hovered = null;
			Purchasing.UnityPurchasing.TestOnlyPayNextPurchase = false;
		}

		// An existing object by path "A/B/C" (no object is made); "Name#N" is the N-th (from 1) child of that name.
		// The first part is looked for among the roots, then anywhere in the scene. Null when missing.
		public static GameObject FindPath(string path)
		{
			GameObject current = null;
			foreach (var part in path.Trim('/').Split('/'))
			{
				var hash = part.LastIndexOf('#');
				var name = hash < 0 ? part : part.Substring(0, hash);
				var index = hash < 0 ? 1 : int.Parse(part.Substring(hash + 1));
				var candidates = current == null ? Roots.Where(r => r.name == name).ToList() : current.transform.Children.Select(c => c.gameObject).Where(g => g.name == name).ToList();
				if (current == null && candidates.Count == 0)
					candidates = AllObjects.Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).ToList();
				if (index < 1 || index > candidates.Count)
					return null;
				current = candidates[index - 1];
			}
			return current;
		}

		// Whether a user could reach the control: active and interactable.
		public static bool IsInteractable(Selectable selectable) => selectable.gameObject.activeInHierarchy && selectable.interactable;

		// Clicks the Button (invokes onClick) or Toggle (flips it) at the path; false when it is missing or not interactable.
		public static bool Click(string path)
		{
			var go = FindPath(path);
			if (go == null)
				return false;
			if (go.TryGetComponent<Button>(out var button) && IsInteractable(button))
				button.onClick.Invoke();
			else if (go.TryGetComponent<Toggle>(out var toggle) && IsInteractable(toggle))
				toggle.isOn = !toggle.isOn;
			else
				return false;
			return true;
		}

		// Types into the InputField at the path, or sets a Slider's value; false when there is none.
		public static bool Type(string path, string text)
		{
			var go = FindPath(path);
			if (go == null)
				return false;
			if (go.TryGetComponent<InputField>(out var field) && IsInteractable(field))
				field.text = text;
			else if (go.TryGetComponent<Slider>(out var slider) && IsInteractable(slider))
				slider.value = float.Parse(text, CultureInfo.InvariantCulture);
			else
				return false;
			return true;
		}

		// Input for the next frame (cleared after it, except held buttons and the mouse position).
		public static void MoveMouse(Vector3 screenPosition) => Input.mousePosition = screenPosition;
		public static void MouseDown(int button) { Input.Down.Add(button); Input.Held.Add(button); }
		public static void MouseUp(int button) { Input.Up.Add(button); Input.Held.Remove(button); }
		public static void PressKey(KeyCode key) => Input.KeysDown.Add(key);
		public static void PressGui(string label) => GUILayout.Pressed = label;
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android }

	public static class Application
	{
		// The stand-in lets the host set these; the platform is a desktop one by default.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		private static string DataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
		// Made when read, as Unity does.
		public static string persistentDataPath { get => Directory.CreateDirectory(DataPath).FullName; set => DataPath = value; }
		// The folder that holds Resources.
		public static string dataPath => Path.GetDirectoryName(Path.GetFullPath(Resources.Folder));
		// The host has no windows: the game always has the focus.
		public static bool isFocused => true;

		// Recorded and printed, not acted on.
		public static bool QuitRequested { get; internal set; }
		public static readonly List<string> OpenedUrls = new List<string>();
		public static void Quit()
		{
			QuitRequested = true;
			Console.WriteLine("[Application.Quit]");
		}
		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			Console.WriteLine("[Application.OpenURL] " + url);
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => "stand-in-" + Environment.MachineName;
	}

	// The keys that the game reads.
	public enum KeyCode { B }

	// Set by the host through Engine each frame.
	public static class Input
	{
		internal static readonly HashSet<int> Held = new HashSet<int>(), Down = new HashSet<int>(), Up = new HashSet<int>();
		internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButton(int button) => Held.Contains(button);
		public static bool GetMouseButtonDown(int button) => Down.Contains(button);
		public static bool GetMouseButtonUp(int button) => Up.Contains(button);
		public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

		internal static void EndFrame()
		{
			Down.Clear();
			Up.Clear();
			KeysDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			Held.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	// A 1280x720 screen; fullscreen is kept across starts, as Unity keeps it, in a file under Application.persistentDataPath.
	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		private static string FullScreenFile => Path.Combine(Application.persistentDataPath, "FullScreen.txt");
		public static bool fullScreen
		{
			get => File.Exists(FullScreenFile);
			set { if (value) File.WriteAllText(FullScreenFile, ""); else File.Delete(FullScreenFile); }
		}
	}

	public enum CursorMode { Auto }

	// Keeps what it is told.
	public static class Cursor
	{
		public static Texture2D CurrentTexture { get; private set; }
		/// <summary>
		/// Only the texture is kept; the hotspot and mode are ignored, unlike Unity.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => CurrentTexture = texture;
	}

	// Kept in the file PlayerPrefs.txt under Application.persistentDataPath, written at every change.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> Values;
		private static string LoadedFrom;
		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		private static Dictionary<string, string> Prefs
		{
			get
			{
				if (Values == null || LoadedFrom != FilePath)
				{
					LoadedFrom = FilePath;
					Values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
						: new Dictionary<string, string>();
				}
				return Values;
			}
		}

		internal static void Unload() => Values = null;

		private static void Set(string key, string value)
		{
			Prefs[key] = value;
			Save();
		}

		private static void Save()
		{
			File.WriteAllLines(FilePath, Prefs.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
		public static int GetInt(string key) => Prefs.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0;
		public static float GetFloat(string key) => Prefs.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f;
		public static void SetString(string key, string value) => Set(key, value);
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	// Prints to the console.
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class GUI
	{
		public static Color backgroundColor { get; set; } = Color.white;
	}

	public sealed class GUILayoutOption { }

	// IMGUI inside OnGUI: a button answers true in the frame when the host pressed its label (Engine.PressGui).
	public static class GUILayout
	{
		internal static string Pressed;
		/// <summary>
		/// Width and height are ignored, unlike Unity, where they fix the control's size.
		/// </summary>
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			Engine.GuiButtons.Add(text);
			// Every button with the pressed label answers true that frame, and the options are
			// ignored; Unity answers true only for the one clicked.
			return text == Pressed;
		}
		public static void Label(string text) => Engine.GuiLabels.Add(text);
		// Layout is not drawn.
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => Fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	// Real HTTP through HttpClient, running in the background: GET, or POST of a form.
	public class WWW
	{
		private static readonly HttpClient Client = new HttpClient();
		private readonly Task<string> Request;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			Request = Send(url, form);
		}

		private static async Task<string> Send(string url, WWWForm form)
		{
			using var response = form == null ? await Client.GetAsync(url).ConfigureAwait(false) : await Client.PostAsync(url, new FormUrlEncodedContent(form.Fields)).ConfigureAwait(false);
			var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			if (!response.IsSuccessStatusCode)
				throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
			return body;
		}

		public bool isDone => Request.IsCompleted;
		public string text => Request.IsCompletedSuccessfully ? Request.Result : "";
		public string error => Request.IsFaulted ? Request.Exception.GetBaseException().Message : null;
	}
}
