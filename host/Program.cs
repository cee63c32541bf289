// The example host: does the engine's part (folders, platform, the start object, a frame per command) and reads commands from stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		/// <summary>
		/// Each Frame call advances the engine by this fixed step, so "frames 60" simulates one
		/// second however long it takes in real time.
		/// </summary>
		private const float FrameTime = 1f / 60f;

		/// <summary>
		/// Parses the options, checks the Resources folder name and creates the start object. It
		/// then runs one frame and executes stdin lines until a quit is requested or input ends.
		/// Returns 1 for a misnamed folder and 0 otherwise.
		/// </summary>
		public static int Main(string[] args)
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "MosaicHost");
			var cheats = false;
			for (var i = 0; i < args.Length; i++)
			{
				// A value option reads the next argument with ++i, so that value is consumed and
				// never taken as an option; unknown arguments are ignored.
				if (args[i] == "--data")
					Application.persistentDataPath = Path.GetFullPath(args[++i]);
				else if (args[i] == "--resources")
					Resources.Folder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(args[++i]));
				else if (args[i] == "--mobile")
					Application.platform = RuntimePlatform.Android;
				else if (args[i] == "--cheats")
					cheats = true;
			}
			// the game reads its levels from Application.dataPath + "/Resources", as in Unity
			if (Path.GetFileName(Resources.Folder) != "Resources")
			{
				// --resources trims the trailing separator, so ".../Resources/" still yields the
				// name "Resources" here instead of an empty name.
				Console.WriteLine("--resources: the folder must be named Resources, not " + Resources.Folder);
				return 1;
			}
			Console.WriteLine("data: " + Application.persistentDataPath + ", resources: " + Resources.Folder + ", platform: " + Application.platform + (cheats ? ", cheats" : ""));

			// the start's inspector fields
			var start = new GameObject("StartMono").AddComponent<GameLogic.StartMono>();
			// Both cheat flags follow --cheats and are set before the first Frame call.
			start.CheatEnabled = start.SuperCheatEnabled = cheats;
			// One frame runs before any command, so the first command sees the state after that
			// frame.
			Frame();
			string line;
			// The loop ends on a quit request, from the "quit" command or from the game, or when
			// ReadLine returns null at end of input.
			while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
			{
				// A failing command is printed and the loop goes on with the next line.
				try
				{
					Run(line.Trim());
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e);
				}
			}
			// At end of input without a quit, one is requested and one more frame runs after it.
			if (!Application.QuitRequested)
			{
				Application.Quit();
				Frame();
			}
			return 0;
		}

		/// <summary>
		/// An exception thrown in a frame is printed with the frame count and swallowed, so the
		/// command loop keeps going.
		/// </summary>
		private static void Frame()
		{
			try
			{
				Engine.Frame(FrameTime);
			}
			catch (Exception e)
			{
				Console.WriteLine("error in frame " + Time.frameCount + ": " + e);
			}
		}

		/// <summary>
		/// Blank lines and lines starting with # are ignored. Most commands run one frame at the
		/// end; "frames", "show", unknown commands and failed moves return without it.
		/// </summary>
		private static void Run(string line)
		{
			if (line.Length == 0 || line.StartsWith("#"))
				return;
			// Splits off only the command word, e.g. "type Form/Name John Smith" gives "type" and
			// "Form/Name John Smith".
			var parts = line.Split(' ', 2);
			var rest = parts.Length > 1 ? parts[1].Trim() : "";
			var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (parts[0])
			{
				case "frames":
					// Runs up to N frames and stops early on a quit; a non-numeric N throws, and
					// Main prints the error.
					for (var n = int.Parse(rest); n > 0 && !Application.QuitRequested; n--)
						Frame();
					return;
				case "click":
					if (!Engine.Click(rest))
						Console.WriteLine("click: no interactable button or toggle at " + rest);
					break;
				case "type":
					// The text is everything after the first word, e.g. rest "Form/Name John
					// Smith" gives "John Smith"; with one word it is empty.
					var text = words.Length > 1 ? rest.Substring(words[0].Length).Trim() : "";
					if (!Engine.Type(words[0], text))
						Console.WriteLine("type: no interactable input field or slider at " + words[0]);
					break;
				case "mouse":
				case "down":
					// The pointer is moved first; if that fails, the press and the trailing frame
					// are skipped.
					if (!MoveTo(words[0]))
						return;
					// An optional second word is the button number, 0 by default.
					var button = words.Length > 1 ? int.Parse(words[1]) : 0;
					Engine.MouseDown(button);
					// "mouse" presses, runs a frame, then releases, so the press and release fall
					// in different frames; "down" keeps the button held until "up".
					if (parts[0] == "mouse")
					{
						Frame();
						Engine.MouseUp(button);
					}
					break;
				case "move":
					if (!MoveTo(rest))
						return;
					break;
				case "up":
					Engine.MouseUp(rest.Length > 0 ? int.Parse(rest) : 0);
					break;
				case "key":
					// The key name is parsed ignoring case, so "key escape" gives KeyCode.Escape.
					Engine.PressKey(Enum.Parse<KeyCode>(rest, true));
					break;
				case "gui":
					Engine.PressGui(rest);
					break;
				case "show":
					Show(rest);
					// Returns without a frame, so printing never advances the game.
					return;
				case "quit":
					Application.Quit();
					break;
				default:
					Console.WriteLine("unknown command: " + parts[0]);
					return;
			}
			// One frame after each acting command lets its effect show before the next line.
			Frame();
		}

		// AT is "x,y" in screen coordinates, or an object path meaning its world position on the screen.
		private static bool MoveTo(string at)
		{
			// Numbers are parsed with the invariant culture, so "12.5,30" gives x 12.5 and y 30 on
			// any locale; anything else is looked up as an object path.
			var xy = at.Split(',');
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
			{
				Engine.MoveMouse(new Vector3(x, y, 0f));
				return true;
			}
			var go = Engine.FindPath(at);
			if (go == null)
			{
				Console.WriteLine("no object at " + at);
				return false;
			}
			// The object's world position is projected to the screen through Camera.main.
			Engine.MoveMouse(Camera.main.WorldToScreenPoint(go.transform.position));
			return true;
		}

		/// <summary>
		/// An empty path prints every root tree, otherwise the subtree at the path; the GUI button,
		/// GUI label and opened-URL lines follow, each only when it has entries.
		/// </summary>
		private static void Show(string path)
		{
			if (path.Length > 0)
			{
				var go = Engine.FindPath(path);
				if (go == null)
					Console.WriteLine("no object at " + path);
				else
					Show(go.transform, path, 0);
			}
			else
				foreach (var root in Engine.RootObjects.ToList())
					Show(root.transform, PathName(root.transform), 0);
			if (Engine.GuiButtons.Count > 0)
				Console.WriteLine("gui buttons: " + string.Join(" | ", Engine.GuiButtons));
			if (Engine.GuiLabels.Count > 0)
				Console.WriteLine("gui labels: " + string.Join(" | ", Engine.GuiLabels));
			if (Application.OpenedUrls.Count > 0)
				Console.WriteLine("opened urls: " + string.Join(" ", Application.OpenedUrls));
		}

		// A name as a path part: "Name", or "Name#N" for the N-th (from 1) of several siblings of that name.
		private static string PathName(Transform t)
		{
			// Siblings are the root objects for a root, otherwise the parent's children in order.
			var siblings = t.parent == null ? Engine.RootObjects.Select(g => g.transform).ToList() : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).ToList();
			var same = siblings.Where(s => s.name == t.name).ToList();
			// The first of several same-named siblings keeps the plain name. With three "Cell"
			// siblings the names are "Cell", "Cell#2" and "Cell#3".
			return same.Count > 1 && same.IndexOf(t) > 0 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name;
		}

		/// <summary>
		/// An inactive object (activeSelf false) is skipped with its whole subtree. Children print
		/// only their own path part, indented one level deeper.
		/// </summary>
		private static void Show(Transform t, string name, int depth)
		{
			if (!t.gameObject.activeSelf)
				return;
			var p = t.position;
			// At depth 1, "Button" at (1.5, 2, 0) prints as "  Button (1.5, 2, 0)", indented two
			// spaces per depth, with at most two decimals.
			var line = new string(' ', depth * 2) + name + string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z);
			foreach (var c in t.gameObject.GetComponents<Component>())
				line += Describe(c);
			Console.WriteLine(line);
			for (var i = 0; i < t.childCount; i++)
				Show(t.GetChild(i), PathName(t.GetChild(i)), depth + 1);
		}

		/// <summary>
		/// The first matching case wins, so the MonoBehaviour case only tags components not matched
		/// above; other components add nothing. Text newlines are escaped, an Animator shows only
		/// its last trigger, and a CanvasGroup shows only when alpha is below 1.
		/// </summary>
		private static string Describe(Component c)
		{
			switch (c)
			{
				case Text text: return " text=\"" + text.text.Replace("\n", "\\n") + "\"";
				case Image image: return " image=" + (image.sprite != null ? image.sprite.name : "none") + Tint(image.color);
				case SpriteRenderer sprite: return " sprite=" + (sprite.sprite != null ? sprite.sprite.name : "none") + Tint(sprite.color);
				case Button button: return Engine.IsInteractable(button) ? " [button]" : " [button off]";
				case Toggle toggle: return " toggle=" + toggle.isOn + (Engine.IsInteractable(toggle) ? "" : " off");
				case Slider slider: return " slider=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
				case InputField field: return " input=\"" + field.text + "\"";
				case CanvasGroup group: return group.alpha < 1f ? " alpha=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture) : "";
				case Animator animator: return animator.Triggers.Count > 0 ? " trigger=" + animator.Triggers.Last() : "";
				case AudioSource audio: return audio.isPlaying ? " playing=" + audio.clip.name : "";
				case MonoBehaviour mb: return " <" + mb.GetType().Name + ">";
				default: return "";
			}
		}

		/// <summary>
		/// White prints nothing, so only tinted images and sprites show a colour.
		/// </summary>
		private static string Tint(Color c) => c == Color.white ? "" : " color=" + c;
	}
}
