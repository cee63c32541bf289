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
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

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


	public class Material : Object
	{
		private readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
		public void SetColor(string propertyName, Color value) => Colors[propertyName] = value;
		public Color GetColor(string propertyName) => Colors.TryGetValue(propertyName, out var c) ? c : Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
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

		// Text files only: null when no file of that name exists.
		public static Object Load(string path) => LoadText(path);

		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)))
				return LoadText(path);
			var key = (type, path);
			if (!Placeholders.TryGetValue(key, out var asset))
			{
				var name = path.Split('/').Last();
				asset = type == typeof(GameObject) ? new GameObject(name, true)
					: (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				if (asset is AudioClip clip && path.ToLowerInvariant().Contains("music"))
					clip.length = 120f; // a music track lasts minutes, a sound effect a second
				Placeholders[key] = asset;
			}
			return asset;
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		private static TextAsset LoadText(string path)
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
		[NonSerialized] private Material Material; // each renderer, clones too, has its own
		public bool enabled { get; set; } = true;
		public Material material { get => Material ??= new Material(); set => Material = value; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class TrailRenderer : Renderer { }

	public class AudioSource : Behaviour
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
	public class Animator : Behaviour
	{
		public readonly List<string> Triggers = new List<string>();
		public void SetTrigger(string name) => Triggers.Add(name);
	}

	// Screen and world coincide: one world unit is one pixel.
	public class Camera : Behaviour
	{
		private static Camera Main;
		public static Camera main
		{
			get
			{
				if (Main == null)
					Main = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Camera>(true)).FirstOrDefault() ?? new GameObject("Main Camera").AddComponent<Camera>();
				return Main;
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
		public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, -1E+06f), new Vector3(0f, 0f, 1f));
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		// The box that the object's scale spans around its position.
		internal virtual bool Contains(float x, float y)
		{
			var p = transform.position;
			var s = transform.lossyScale;
			return Mathf.Abs(x - p.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(y - p.y) <= Mathf.Abs(s.y) / 2f;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		internal override bool Contains(float x, float y)
		{
			var p = transform.TransformPoint(center);
			var s = Vector3.Scale(transform.lossyScale, size);
			return Mathf.Abs(x - p.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(y - p.y) <= Mathf.Abs(s.y) / 2f;
		}
	}

	// Rays go along +z (from the camera into the screen); the nearest enabled collider under the ray is hit.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			var colliders = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Collider>())
				.Where(c => c.enabled && c.Contains(ray.origin.x, ray.origin.y) && c.transform.position.z - ray.origin.z <= maxDistance);
			var best = colliders.OrderBy(c => c.transform.position.z).FirstOrDefault();
			hit = new RaycastHit { collider = best };
			return best != null;
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
