// Stand-in for Unity: assets, Resources, renderers, audio, animator, camera and colliders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class Texture2D : Object { }

	public class Sprite : Object { }

	// A placeholder font: it has no glyph table, so it reports every character as present.
	public class Font : Object
	{
		public bool HasCharacter(char c) => true;
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	// Nothing is drawn, so nothing reads what a material is given.
	public class Material : Object
	{
		public void SetColor(string propertyName, Color value) { }
		public Texture2D mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; }
		public Vector2 mainTextureOffset { get; set; }
	}

	public static class Resources
	{
		private static string FolderValue;
		private static readonly Dictionary<(Type, string), Object> Placeholders = new Dictionary<(Type, string), Object>();

		// Where the text files live; by default the src/Resources found upward from the current or the program's directory.
		public static string Folder
		{
			get => FolderValue ??= FindFolder(Directory.GetCurrentDirectory()) ?? FindFolder(AppContext.BaseDirectory) ?? Path.Combine("src", "Resources");
			set => FolderValue = value;
		}

		private static string FindFolder(string dir)
		{
			for (; dir != null; dir = Path.GetDirectoryName(dir))
				if (Directory.Exists(Path.Combine(dir, "src", "Resources")))
					return Path.Combine(dir, "src", "Resources");
			return null;
		}

		// A blank placeholder named after the path (the game loads its art, prefabs and audio by type).
		public static T Load<T>(string path) where T : Object
		{
			// Never null here, unlike Unity, which gives null for a path with no asset.
			var key = (typeof(T), path);
			if (!Placeholders.TryGetValue(key, out var asset))
			{
				var name = path.Split('/').Last();
				asset = typeof(T) == typeof(GameObject) ? new GameObject(name, false) : (Object)Activator.CreateInstance(typeof(T), true);
				asset.name = name;
				if (asset is AudioClip clip && path.ToLowerInvariant().Contains("music"))
					clip.length = 120f; // a music track lasts minutes, a sound effect a second
				Placeholders[key] = asset;
			}
			return (T)asset;
		}

		// A text file (the game loads its data untyped): null when no file of that name exists.
		public static Object Load(string path)
		{
			foreach (var ext in new[] { ".txt", ".json", ".bytes", "" })
			{
				var file = Path.Combine(Folder, path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
			}
			return null;
		}
	}

	public class Renderer : Component
	{
		/// <summary>
		/// Cannot be assigned here, unlike Unity's renderer.material.
		/// </summary>
		public Material material { get; } = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; }
	}

	public class TrailRenderer : Renderer { }

	public class AudioSource : Component
	{
		internal float Remaining;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying => Engine.PlayingAudio.Contains(this);

		// Plays for the clip's length of game time (Engine.Frame counts it down).
		public void Play()
		{
			if (clip == null)
				return;
			Remaining = clip.length;
			if (!isPlaying)
				Engine.PlayingAudio.Add(this);
		}

		public void Stop() => Engine.PlayingAudio.Remove(this);
		internal override void MarkDestroyed() { base.MarkDestroyed(); Stop(); }
	}

	// Records the triggers it is given, in order; no animation runs.
	public class Animator : Component
	{
		public readonly List<string> Triggers = new List<string>();
		// The scenes' clips are not written: a Hide clip ends at once, with its object hidden.
		public void SetTrigger(string name)
		{
			Triggers.Add(name);
			if (name == "Hide")
				gameObject.SetActive(false);
		}
	}

	// Screen and world coincide: one world unit is one pixel.
	public class Camera : Component
	{
		private static Camera Main;
		/// <summary>
		/// Makes a camera when none exists, unlike Unity, which gives null without a camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Main == null ? Main = new GameObject("Main Camera").AddComponent<Camera>() : Main;
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
	}
}
