/*
 * Keeps tutorial progress in a single record with the fixed id StatusId (1). The record is
 * converted into the request models for creating the user and for reporting progress.
 */
namespace Belretec.Common.Storage.Local {
	using System;
	using System.Collections.Generic;
	using Belretec.Network.API.Models;

	/// <Summary>
	/// チュートリアルの進行状態の保存用
	/// </Summary>
	public class TutorialStatusData : BaseLocalData {
		public const long StatusId = 1;

		//チュートリアルの進行状態
		public int currentState;
		public int firstCaptain;
		public long firstCaptainCardId;
		public string userName;
		public string identifier;
		public bool isCompleted;

		public TutorialStatusData () {
			SetDefault ();
		}

		public override void SetDefault () {
			base.SetDefault ();

			id = StatusId;
			currentState = 0;
			firstCaptain = 0;
			firstCaptainCardId = 0;
			userName = string.Empty;
			// Each SetDefault call makes a new identifier, so resetting the record also replaces
			// it. Format "N" gives 32 hex digits without hyphens.
			identifier = GetGUID ();
			isCompleted = false;
		}

		//チュートリアルトークン的なもの
		string GetGUID () {
			return System.Guid.NewGuid ().ToString ("N");
		}

		/// <summary>
		/// Writes through the storage singleton, which updates its cache and upserts the row.
		/// </summary>
		public void Save () {
			TutorialStatusStorage.Instance.Save (this);
		}

		public CreateUserInfo GetCreateUserInfo () {
			var userInfo = new CreateUserInfo ();

			userInfo.userName = userName;
			userInfo.firstCaptain = firstCaptain;

			return userInfo;
		}

		public TutorialProgressInfo GetTutorialProgressInfo () {
			var progressInfo = new TutorialProgressInfo ();

			progressInfo.identifier = identifier;
			progressInfo.progressCount = currentState;

			// metaParams is always sent as an empty list.
			progressInfo.metaParams = new List<TutorialProgressMetaInfo> ();

			return progressInfo;
		}
	}
}
