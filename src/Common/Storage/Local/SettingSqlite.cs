namespace Belretec.Common.Storage.Local {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// ローカルストレージに保存する設定のID一覧
	/// </summary>
	public enum SettingDataId {
		//volume系, float値
		BGM_VOLUME = 0,
		BGM_VOLUME_ENABLED = 1,
		SE_VOLUME = 2,
		SE_VOLUME_ENABLED = 3,
		CUTIN_VOLUME = 4,
		CUTIN_VOLUME_ENABLED = 5,
		//Display系
		DISPLAY_PLAY_RESOLUTION = 10,
		//bool値
		IS_PARENT_VIEWED_SLOW_MOVIE = 100,
		IS_PARENT_HAS_SLOW_MOVIE = 101,
		IS_PICKUP_EACH_CARD = 102,
		HAS_GIVEN_FIRST_TUTORIAL_TICKET = 200,
		HAS_GIVEN_SECOND_TUTORIAL_TICKET = 210,
		OPTION_FLAG = 300,
    }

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

		/// <summary>
		/// Every SettingDataId needs an entry here. SetValue and GetValue reject ids that are not
		/// listed, and the SettingDataId constructor throws on them.
		/// </summary>
		static readonly Dictionary<long, SettingDataType> types = new Dictionary<long, SettingDataType> {
			{(long)SettingDataId.BGM_VOLUME, new SettingDataType (typeof(float), (float)1f)},
			{(long)SettingDataId.BGM_VOLUME_ENABLED, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.SE_VOLUME, new SettingDataType (typeof(float), (float)1f)},
			{(long)SettingDataId.SE_VOLUME_ENABLED, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.CUTIN_VOLUME, new SettingDataType (typeof(float), (float)1f)},
			{(long)SettingDataId.CUTIN_VOLUME_ENABLED, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.DISPLAY_PLAY_RESOLUTION, new SettingDataType (typeof(int), (int)1)},
			{(long)SettingDataId.IS_PARENT_VIEWED_SLOW_MOVIE, new SettingDataType (typeof(bool), true)},
			{(long)SettingDataId.IS_PARENT_HAS_SLOW_MOVIE, new SettingDataType (typeof(bool), true)},
			{(long)SettingDataId.IS_PICKUP_EACH_CARD, new SettingDataType (typeof(bool), true)},
			{(long)SettingDataId.HAS_GIVEN_FIRST_TUTORIAL_TICKET, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.HAS_GIVEN_SECOND_TUTORIAL_TICKET, new SettingDataType (typeof(bool), false)},
			{(long)SettingDataId.OPTION_FLAG, new SettingDataType (typeof(bool), false)},
        };

		public SettingData () {
			base.SetDefault ();
		}

		public SettingData (SettingDataId id) {
			this.id = (long)id;
			// The default is stored as text so GetValue can parse it back by the listed type.
			value = types [(long)this.id].defaultValue.ToString ();
		}

		public void SetValue (object value) {
			if (!types.ContainsKey (id)) {
				Debug.LogError ("Unexpected Setting Data ID. Unexpected Id: " + id);
				return;
			}

			// The type must match exactly: an int passed for a float setting is rejected, not
			// converted.
			if (types [id].type != value.GetType ()) {
				Debug.LogError ("Unexpected Setting Data. TypeMismatch: " + id);
				return;
			}

			this.value = value.ToString ();
		}

		public object GetValue () {
			if (!types.ContainsKey (id)) {
				Debug.LogError ("Unexpected Setting Data ID " + id);
				return null;
			}

			var type = types [id].type;

			if (type == typeof (bool)) {
				// Parse throws when the stored text does not fit the listed type.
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

			// The default object is returned without being saved. It reaches the database only
			// when it is passed to Save.
			return new SettingData (id);
		}
	}
}
