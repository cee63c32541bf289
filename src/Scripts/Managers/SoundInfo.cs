/*
 * Describes one playable sound: its type, its own volume, its loop and single-instance flags, and
 * the clips to choose from. Only AudioClipList can be reassigned after construction.
 */
using UnityEngine;
using DataBaseLib;

namespace GameLogic {

	public class SoundInfo {
		public readonly SoundType SoundType;
		public readonly float SelfVolume;
		public readonly bool Loop;
		public readonly bool OneInstance;
		public AudioClip[] AudioClipList;

		public SoundInfo(SoundType soundType, float selfVolume, bool loop, bool oneInstance, AudioClip[] audioClipList) {
			SoundType = soundType;
			SelfVolume = selfVolume;
			Loop = loop;
			OneInstance = oneInstance;
			AudioClipList = audioClipList;
		}
	}
}
