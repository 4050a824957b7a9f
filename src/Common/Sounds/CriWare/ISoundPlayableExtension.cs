/*
 * Extension methods that send ISoundPlayable values to SoundManager.Instance to play, prepare,
 * stop or measure them. Every Play overload ends in the four-argument Play, which picks a path by
 * sound type and playability. NoSound and unplayable sounds call onFinish at once and return None.
 * BGM goes to PlayBGM without the callback or source, and any other type goes to
 * SoundManager.Play. IsPlayable builds on IsValid (non-null, with non-empty cue sheet and cue
 * name) and also needs a SoundManager that accepts the sound.
 */
using System;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.Sounds.CriWare {
	public static class ISoundPlayableExtension {
		public static bool IsValid(this ISoundPlayable sound) => sound != null && !string.IsNullOrEmpty(sound.CueSheet) && !string.IsNullOrEmpty(sound.CueName);

		/// <summary> 音を再生する </summary>
		/// <param name="sound"> 再生する音 </param>
		public static Option<CriAtomExPlayback> Play(this ISoundPlayable sound) => sound.Play(null, null);

		/// <summary> 音を再生する </summary>
		/// <param name="sound"> 再生する音 </param>
		/// <param name="onFinish"> 再生が終わった時のコールバック </param>
		public static Option<CriAtomExPlayback> Play(this ISoundPlayable sound, Action onFinish) => sound.Play(null, onFinish);
		public static Option<CriAtomExPlayback> Play(this ISoundPlayable sound, CriAtomSource source) => sound.Play(source, null);

		/// <summary> 任意のCriAtomSourceから,音を再生する </summary>
		/// <param name="sound"> 再生する音 </param>
		/// <param name="source"> 再生にたく食うCriAtomSource </param>
		/// <param name="onFinish"> 再生が終わった時のコールバック </param>
		public static Option<CriAtomExPlayback> Play(this ISoundPlayable sound, CriAtomSource source, Action onFinish) {
			// NoSound is checked first, so silence finishes quietly instead of falling into the
			// unplayable branch.
			if (sound.Type == SoundType.NoSound) {
				Debug.Log("#Sound# No sound");
				onFinish.SafeCall();
				return Option<CriAtomExPlayback>.None();
			} else if (!sound.IsPlayable()) {
				// The error is logged only when the cue names are filled in but the manager
				// refuses them, so an empty or null sound fails without a log.
				if (sound.IsValid()) {
					Debug.LogErrorFormat("#Sound# Cannot play sound: {0} - {1}", sound.CueSheet, sound.CueName);
				}
				// The callback still runs, so callers waiting for completion carry on even though
				// nothing played.
				onFinish.SafeCall();
				return Option<CriAtomExPlayback>.None();
			} else if (sound.Type == SoundType.BGM) {
				Debug.Assert(onFinish == null, "Do not use onFinish when playing bgm");
				Debug.Assert(source == null, "Do not use external CriAtomSource when playing bgm");
				// onFinish and source are not passed on for BGM, so a BGM call never reports
				// completion through the callback.
				return SoundManager.Instance.PlayBGM(sound);
			} else {
				return SoundManager.Instance.Play(sound, source, onFinish);
			}
		}

		/// <summary> 再生可能かどうか </summary>
		/// <param name="sound"> 確認する音 </param>
		/// <returns> 再生可能ならtrue </returns>
		public static bool IsPlayable(this ISoundPlayable sound) => IsValid(sound) && SoundManager.Instance != null && (SoundManager.Instance.IsPlayable(sound));

		/// <summary> あらかじめCueSheetをメモリに展開しておく。こうしておくと再生指示時の応答が速くなる </summary>
		/// <param name="sound"></param>
		public static void Prepare(this ISoundPlayable sound) {
			if (IsValid(sound) && SoundManager.Instance != null) {
				SoundManager.Instance.Prepare(sound);
			}
		}

		public static void Stop(this ISoundPlayable sound) {
			if (IsValid(sound) && SoundManager.Instance != null) {
				SoundManager.Instance.Stop(sound);
			}
		}

		public static float GetLength(this ISoundPlayable sound) => SoundManager.Instance.GetLength(sound);

		/// <summary>
		/// Both sides must be valid, so two empty sounds never match. Type and StartOffset are
		/// ignored in the comparison.
		/// </summary>
		public static bool IsSameCue(this ISoundPlayable sound, ISoundPlayable other) => IsValid(sound) && IsValid(other) && (sound.CueSheet == other.CueSheet && sound.CueName == other.CueName);
	}
}
