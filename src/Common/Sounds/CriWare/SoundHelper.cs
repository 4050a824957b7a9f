/*
 * Gives index-based play, stop and play-from-time calls over a list of ManagedAudioSource
 * components.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.Sounds.CriWare {
	public class SoundHelper : MonoBehaviour {
		public List<ManagedAudioSource> managedAudio = new List<ManagedAudioSource>();

		public void PlayAudio(int index) {
			this.managedAudio[index].Play();
		}

		public void StopAudio(int index) {
			this.managedAudio[index].Stop();
		}

		/// <summary>
		/// The time becomes the source's stored start offset, so it persists for later PlayAudio
		/// calls.
		/// </summary>
		public void PlayAudioHalfway(int index, float time) {
			this.managedAudio[index].Play(time);
		}

	}
}
