/*
 * Plays sound effects and music. Each Play call creates a child object with its own AudioSource
 * under the SoundManager object; OnUpdate keeps each source at the current sound volume and
 * destroys it once it stops. Music goes through MusicController, whose OnMusicStop callback
 * advances to the next track and plays it. OnUpdate has to be called every frame for volumes,
 * clean-up and music.
 */
using System.Collections.Generic;
using System.Linq;
using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// sound effects at SettingsManager.SoundVolume, and the music (MusicController) at MusicVolume
	public class SoundManager : MusicSourceInfo.IListener
	{
		public static SoundManager Instance { get; private set; }

		private readonly System.Random Random = new System.Random();
		private readonly SettingsManager SettingsManager;
		private readonly GameObject GameObject;
		private readonly MusicController MusicController;
		private readonly Dictionary<SoundType, SoundInfo> SoundInfo;
		private readonly Dictionary<MusicType, AudioClip[]> MusicClip;
		private readonly List<AudioSourceInfo> AudioSourceInfoList = new List<AudioSourceInfo>();
		private MusicType? CurrentMusicType;
		private int MenuTrack;

		public SoundManager(DataBase dataBase, SettingsManager settingsManager)
		{
			SettingsManager = settingsManager;
			GameObject = RenderHelper.Find("SoundManager");
			// The object is kept across scene loads, so sounds and music continue through scene
			// changes.
			Object.DontDestroyOnLoad(GameObject);
			MusicController = new MusicController(GameObject);
			MusicController.SetListener(this);
			SoundInfo = dataBase.SoundTable.Values.ToDictionary(t => t.SoundType, t => new SoundInfo(t.SoundType, t.Volume, t.Loop, t.OneInstance, LoadClips(t.Clips)));
			MusicClip = dataBase.MusicTable.Values.ToDictionary(t => t.MusicType, t => LoadClips(t.Clips));
			// Instance is set last, once both clip tables are loaded.
			Instance = this;
		}

		private static AudioClip[] LoadClips(List<string> paths)
		{
			return paths.Select(path => Resources.Load<AudioClip>(path)).ToArray();
		}

		public void Play(SoundType soundType)
		{
			var soundInfo = SoundInfo[soundType];
			// A OneInstance sound is skipped while one of its sources is still in the list.
			if (soundInfo.OneInstance && AudioSourceInfoList.Any(a => a.SoundInfo == soundInfo))
				return;
			// One of the sound's clips is chosen at random on each play.
			var audioClip = soundInfo.AudioClipList[Random.Next(soundInfo.AudioClipList.Length)];
			var sourceGameObject = new GameObject(soundType.ToString());
			sourceGameObject.transform.SetParent(GameObject.transform);
			var audioSourceInfo = new AudioSourceInfo(1f, soundInfo, sourceGameObject.AddComponent<AudioSource>(), audioClip, sourceGameObject.transform);
			audioSourceInfo.RefreshVolume(SettingsManager.SoundVolume.Value);
			AudioSourceInfoList.Add(audioSourceInfo);
		}

		// menu music plays its tracks in turn; gameplay music goes on from SettingsManager.GameplayTrack
		public void PlayMusic(MusicType musicType)
		{
			// Requesting the music that is already current does not restart it.
			if (CurrentMusicType == musicType)
				return;
			CurrentMusicType = musicType;
			PlayTrack();
		}

		private void PlayTrack()
		{
			var clips = MusicClip[CurrentMusicType.Value];
			// For example, GameplayTrack 5 with 3 game clips plays clip 5 % 3 = 2.
			var track = CurrentMusicType == MusicType.Game ? SettingsManager.GameplayTrack.Value : MenuTrack;
			MusicController.PlayMusic(clips[track % clips.Length], SettingsManager.MusicVolume.Value);
		}

		public void OnMusicStop()
		{
			// The game track index is saved in settings and wraps around: with 3 clips, track 2 is
			// followed by track 0; the menu index lives only in this object.
			if (CurrentMusicType == MusicType.Game)
				SettingsManager.GameplayTrack.Value = (SettingsManager.GameplayTrack.Value + 1) % MusicClip[MusicType.Game].Length;
			else
				MenuTrack = (MenuTrack + 1) % MusicClip[MusicType.Menu].Length;
			PlayTrack();
		}

		public void OnUpdate(float elapse)
		{
			// Finished sources are destroyed and dropped from the list; sources still playing take
			// the current volume, so slider changes apply at once.
			AudioSourceInfoList.RemoveAll(audioSourceInfo =>
			{
				if (audioSourceInfo.AudioSource.isPlaying)
				{
					audioSourceInfo.RefreshVolume(SettingsManager.SoundVolume.Value);
					return false;
				}
				audioSourceInfo.Destroy();
				return true;
			});
			MusicController.SetMusicVolume(SettingsManager.MusicVolume.Value);
			MusicController.OnUpdate(elapse);
		}
	}
}
