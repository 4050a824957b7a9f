/*
 * Stores game settings as strings, one record per SettingDataId, with a static table giving each
 * id its expected type and default. SetValue checks the id and the exact runtime type before
 * storing the value's ToString. GetValue parses the string back as a bool, int or float.
 * SettingSqlite returns the stored record or, when none exists, an unsaved record holding the
 * default.
 */
namespace Belretec.Common.Storage.Local {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Expected runtime type and default value for one setting id.
	/// </summary>
	class SettingDataType {
		public object defaultValue;
		public Type type;

		public SettingDataType (Type type, object defValue) {
			this.type = type;
			defaultValue = defValue;
		}
	}

	/// <Summary>
	/// ゲーム側での細々とした設定を保存
	/// 設定を書くときは、このクラスのひとつ上へ
	/// </Summary>
	public class SettingData : BaseLocalData {
		//データ保存を簡素化する為に、文字列で保存する。
		public string value;

		static readonly Dictionary<long, SettingDataType> types = new Dictionary<long, SettingDataType> {
			{(long)SettingDataId.BGMVolume, new SettingDataType (typeof(float), 1f)},
			{(long)SettingDataId.BGMIsMuting, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.SEVolume, new SettingDataType (typeof(float), 1f)},
			{(long)SettingDataId.SEIsMuting, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.VoiceVolume, new SettingDataType (typeof(float), 1f)},
			{(long)SettingDataId.VoiceIsMuting, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.FrameRate, new SettingDataType (typeof(int), 1)},
			{(long)SettingDataId.NotifyOperationMessage, new SettingDataType (typeof(bool), true)},
			{(long)SettingDataId.NotifyRationFull, new SettingDataType (typeof(bool), true)},
			{(long)SettingDataId.NotifyAllTileFull, new SettingDataType (typeof(bool), true)},
			{(long)SettingDataId.AbbreviateSummonEffect, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.CompositionWithRPCards, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.GooglePlayGamesAuthenticated, new SettingDataType (typeof(bool), false)},
        };

		/// <summary>
		/// Leaves id at the undefined -1 and value null.
		/// </summary>
		public SettingData () {
			base.SetDefault ();
		}

		public SettingData (SettingDataId id) {
			this.id = (long)id;
			// Throws KeyNotFoundException for an id not listed in types; for example, BGMVolume
			// stores 1f.ToString(), that is "1".
			value = types [this.id].defaultValue.ToString ();
		}

		public void SetValue (object value) {
			if (!types.ContainsKey (id)) {
				Debug.LogError ("Unexpected Setting Data ID. Unexpected Id: " + id);
				return;
			}

			// The check is exact: passing an int for a float setting such as BGMVolume is
			// rejected, and the old value is kept.
			if (types [id].type != value.GetType ()) {
				Debug.LogError ("Unexpected Setting Data. TypeMismatch: " + id);
				return;
			}

			this.value = value.ToString ();
		}

		/// <summary>
		/// Returns a boxed bool, int or float that callers must cast back, or null when the id is
		/// unknown.
		/// </summary>
		public object GetValue () {
			if (!types.ContainsKey (id)) {
				Debug.LogError ("Unexpected Setting Data ID " + id);
				return null;
			}

			var type = types [id].type;

			if (type == typeof (bool)) {
				return Boolean.Parse (value);
			} else if (type == typeof (int)) {
				return Int32.Parse (value);
			} else if (type == typeof (float)) {
				return float.Parse (value);
			}

			Debug.LogError ("Implementation error");

			return null;
		}

	}

	public class SettingSqlite : BaseLocalStorage<SettingSqlite, SettingData> {
		public SettingData GetDataBySettingId (SettingDataId id) {
			var data = this.GetDataById ((long)id);
			//何もデータが無ければデフォルト値データを返す
			if (data.IsDefined) {
				return data.Get ();
			}

			// This default record is neither saved nor cached, so each call without a stored row
			// builds a new one.
			return new SettingData (id);
		}
	}
}
