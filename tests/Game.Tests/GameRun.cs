using System;
using System.IO;
using System.Linq;
using GameLogic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// The game started as the host starts it: its own data folder, a copy of the Resources, the start object, frames.
	public sealed class GameRun
	{
		public readonly string DataFolder;

		// cheats: the start's inspector fields, which the host sets with --cheats
		public GameRun(bool mobile = false, string dataFolder = null, bool cheats = false)
		{
			Engine.Reset();
			DataFolder = dataFolder ?? NewFolder();
			Application.persistentDataPath = DataFolder;
			Application.platform = mobile ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer;
			Resources.Folder = CopyResources();
			var start = new GameObject("StartMono").AddComponent<StartMono>();
			start.CheatEnabled = start.SuperCheatEnabled = cheats;
			Frames(2);
		}

		public static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		// The shipped data copied into a folder named Resources, so that the editor's saves leave src/ alone.
		public static string CopyResources()
		{
			var source = SourceResources();
			var target = Path.Combine(NewFolder(), "Resources");
			foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				var copy = Path.Combine(target, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			return target;
		}

		public static string SourceResources()
		{
			var dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "src", "Resources")))
				dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "src", "Resources");
		}

		public void Frames(int count)
		{
			for (var i = 0; i < count; i++)
				Engine.Frame(1f / 60f);
		}

		public void Seconds(float seconds) => Frames((int)(seconds * 60f) + 1);

		public void Click(string path)
		{
			Assert.True(Engine.Click(path), "no interactable button at " + path);
			Frames(2);
		}

		public void Type(string path, string text)
		{
			Assert.True(Engine.Type(path, text), "no input field at " + path);
			Frames(1);
		}

		public void Gui(string label)
		{
			Frames(1);
			Assert.Contains(label, Engine.GuiButtons);
			Engine.PressGui(label);
			Frames(3); // pressed in the first (OnGUI), a new state's scene loads in the second
		}

		public void Key(KeyCode key)
		{
			Engine.PressKey(key);
			Frames(2);
		}

		// A click with the mouse button on the object's world position.
		public void Mouse(string path, int button = 0)
		{
			Down(path, button);
			Up(button);
		}

		public void Down(string path, int button = 0)
		{
			Move(path);
			Engine.MouseDown(button);
			Frames(1);
		}

		public void Move(string path)
		{
			Engine.MoveMouse(Camera.main.WorldToScreenPoint(Find(path).transform.position));
			Frames(1);
		}

		public void Up(int button = 0)
		{
			Engine.MouseUp(button);
			Frames(2);
		}

		public GameObject Find(string path)
		{
			var go = Engine.FindPath(path);
			Assert.True(go != null, "no object at " + path);
			return go;
		}

		public bool Active(string path)
		{
			var go = Engine.FindPath(path);
			return go != null && go.activeInHierarchy;
		}

		public string Text(string path) => Find(path).GetComponent<Text>().text;

		// Every active text on screen.
		public string[] Texts() => Engine.RootObjects.ToList().SelectMany(r => r.GetComponentsInChildren<Text>()).Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToArray();

		// A new player past the first start: a profile made and greeted.
		public GameRun CreateProfile(string name)
		{
			Type("ProfilePanelGui/NewProfilePanel/NameInputField", name);
			Click("ProfilePanelGui/NewProfilePanel/CreateButton");
			Seconds(1);
			return this;
		}
	}
}
