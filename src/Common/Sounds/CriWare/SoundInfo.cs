/*
 * A serializable description of a sound. The cue sheet and cue name are kept together in a nested
 * CueInfo struct, alongside the type and start offset. All four are exposed read-write through the
 * ISoundPlayable properties. The BGM, SE and Voice factories build instances with a zero start
 * offset.
 */
using System;
using UnityEngine;

namespace Belretec.Common.Sounds.CriWare {

	/// <summary>
	/// 再生する音を指定するクラス
	/// </summary>
	[Serializable]
	public class SoundInfo : ISoundPlayable {

		[ACBFile]
		[SerializeField]
		CueInfo cue;

		[SerializeField]
		SoundType type;
		[SerializeField]
		float startOffset;

		public SoundInfo(string cueSheet, string cueName, SoundType type, float startOffset = 0f) {
			this.cue = new CueInfo(cueSheet, cueName);
			this.type = type;
			this.startOffset = startOffset;
		}

		public string CueSheet {
			get => this.cue.cueSheet;
			// cue is a field, not a property, so the assignment changes the stored struct in place
			// rather than a copy.
			set => this.cue.cueSheet = value;
		}

		public string CueName {
			get => this.cue.cueName;
			set => this.cue.cueName = value;
		}

		public SoundType Type {
			get => this.type;
			set => this.type = value;
		}

		public float StartOffset {
			get => this.startOffset;
			set => this.startOffset = value;
		}

		/// <summary>
		/// These factories leave the offset at zero. Use the constructor to start partway into a
		/// cue.
		/// </summary>
		public static SoundInfo BGM(string cueSheet, string cueName) => new SoundInfo(cueSheet, cueName, SoundType.BGM);
		public static SoundInfo SE(string cueSheet, string cueName) => new SoundInfo(cueSheet, cueName, SoundType.SE);
		public static SoundInfo Voice(string cueSheet, string cueName) => new SoundInfo(cueSheet, cueName, SoundType.Voice);

		/// <summary>
		/// CueSheetとCueをまとめて扱う（シリアライズ用）
		/// </summary>
		[Serializable]
		struct CueInfo {
			public string cueSheet;
			public string cueName;

			public CueInfo(string cueSheet, string cueName) {
				this.cueSheet = cueSheet;
				this.cueName = cueName;
			}
		}
	}
}
