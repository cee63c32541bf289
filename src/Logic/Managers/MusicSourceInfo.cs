/*
 * Drives one AudioSource's volume from a MoveableBool, which OnUpdate advances, multiplied by a
 * global volume that RefreshVolume stores. Play starts the clip at volume 0 and moves the bool
 * toward true. Stop moves it toward false, and once it reads zero the source is stopped. A clip
 * that ends on its own notifies the listener once.
 */
using UnityEngine;
using Utils;

namespace GameLogic {
	public class MusicSourceInfo {
		private readonly AudioSource AudioSource;
		private MusicSourceInfo.IListener Listener;
		private bool IsPlaying;
		private bool NeedTrigger;
		private float GlobalSoundVolume;
		private readonly MoveableBool Volume = new MoveableBool(false);

		public MusicSourceInfo(AudioSource audioSource) {
			AudioSource = audioSource;
			Volume.SetSpeed(0.3f);
		}

		public void SetListener(MusicSourceInfo.IListener listener) {
			Listener = listener;
		}

		public void OnUpdate(float elapse) {
			if (IsPlaying) {
				Volume.OnUpdate(elapse);
				AudioSource.volume = GlobalSoundVolume * Volume.ValueFloat;
				if (Volume.IsZero()) {
					AudioSource.Stop();
					IsPlaying = false;
				}
				// Stop clears NeedTrigger, so OnMusicStop fires only for a track that finishes by
				// itself while the app has focus, and Listener must be set by then.
				if (!AudioSource.isPlaying && Application.isFocused && NeedTrigger) {
					NeedTrigger = false;
					IsPlaying = false;
					Volume.Set(false, true);
					Listener.OnMusicStop();
				}
			}
		}

		public void Play(AudioClip audioClip) {
			IsPlaying = true;
			NeedTrigger = true;
			Volume.Set(false, true);
			Volume.Set(true);
			AudioSource.clip = audioClip;
			AudioSource.loop = false;
			AudioSource.volume = 0;
			AudioSource.Play();
		}

		public void Stop() {
			NeedTrigger = false;
			Volume.Set(false);
		}

		public void RefreshVolume(float soundVolume) {
			GlobalSoundVolume = soundVolume;
		}

		public interface IListener {
			void OnMusicStop();
		}
	}
}
