/*
 * Holds one SoundInfo and plays it through an optional CriAtomSource, keeping the returned
 * playback so Stop can halt it later. The source component is enabled only around playback. Start
 * disables it unless playOnStart is set, Play enables it, and the finish callback disables it once
 * no playback is live. PlayAB wraps Play as an AnimationBlock whose callback is the finish
 * callback. Sounds and ReplaceSound expose the single stored sound so it can be swapped by cue.
 */
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belretec.Common.Sounds.CriWare {
	public class ManagedAudioSource : MonoBehaviour, ICriWareSoundOwner {
		public SoundInfo sound;
		[FormerlySerializedAs("playOnAwake")]
		public bool playOnStart;
		public CriAtomSource audioSource;

		Option<CriAtomExPlayback> playback = Option<CriAtomExPlayback>.None();

		void Start() {
			if (this.playOnStart) {
				this.Play();
			} else {
				if (this.audioSource != null) {
					this.audioSource.enabled = false;
				}
			}
		}

		/// <summary>
		/// 音を再生する
		/// </summary>
		/// <param name="sound"> 再生する音 </param>
		/// <param name="onFinish"> 再生が終わった時のコールバック </param>
		public void Play(SoundInfo sound, Action onFinish = null) {
			this.sound = sound;
			this.Play(onFinish);
		}

		public void Play(float time, Action onFinish = null) {
			// This writes into the stored SoundInfo, so later plays without a time also start at
			// this offset.
			this.sound.StartOffset = time;
			this.Play(onFinish);
		}


		/// <summary>
		/// 音を再生(記録しておいた音を再生する)
		/// </summary>
		/// <param name="onFinish"> 再生が終わった時のコールバック </param>
		public void Play(Action onFinish = null) {
			if (this.audioSource != null) {
				this.audioSource.enabled = true;
				this.playback = sound.Play(this.audioSource, () => {
					onFinish.SafeCall();
					// Unity's null check catches a component destroyed before the sound finished.
					if (this != null) {
						// ステータスを確認してから，sourceの無効化
						if (this.playback.IsEmpty || this.playback.Get().status == CriAtomExPlayback.Status.Removed) {
							this.audioSource.enabled = false;
						}
					}
				});
			} else {
				this.playback = sound.Play(this.audioSource, onFinish);
			}
		}

		/// <summary>
		/// 再生を止める
		/// </summary>
		public void Stop() {
			// With no SoundManager the stored playback is kept, not cleared.
			if (SoundManager.Instance != null) {
				this.playback.Foreach(pb => SoundManager.Instance.Stop(pb));
				this.playback = Option<CriAtomExPlayback>.None();
			}
		}

		public AnimationBlock PlayAB(SoundInfo sound) {
			return new SingleAnimation(callback => this.Play(sound, callback));
		}

		public AnimationBlock PlayAB() {
			return new SingleAnimation(callback => this.Play(this.sound, callback));
		}

		public IEnumerable<ISoundPlayable> Sounds { get { yield return this.sound; } }

		public void ReplaceSound(ISoundPlayable original, ISoundPlayable after) {
			if (this.sound.IsSameCue(original)) {
				this.sound = new SoundInfo(after.CueSheet, after.CueName, after.Type, after.StartOffset);
			}
		}
	}
}
