/*
 * Drives the button that receives every present shown on the current page. Whenever the list of
 * present ids on the page changes, it rebuilds a text of reasons the presents cannot be taken, and
 * it enables the button only when that text is empty. The reasons come from the selected tab, the
 * card and island space checks in PresentBoxUIUtility, and whether the page is empty, with present
 * details read from PresentBoxCache. A click on the enabled button goes to the current child of
 * PresentBoxUIRoot, while a click on the disabled button opens a dialog showing the stored
 * reasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Network.API.Models;

namespace Belretec.PresentBox {
	///<summary>プレゼント取得ボタンの実装担当クラス</summary>
	public class GetPresentsOnPageButton : ButtonEventTrigger {
		///<summary>カード枠不足時の文章</summary>
		readonly string ReasonCardSpace = "所持カード枠に余裕がないので受け取れません。";
		///<summary>島枠不足時の文章</summary>
		readonly string ReasonTileSpace = "所持島枠に余裕がないので受け取れません。";
		///<summary>表示カード無し時の文章</summary>
		readonly string ReasonEmptyPage = "受け取れるプレゼントがありません。";

		///<summary>SEを返す</summary>
		protected override ISoundPlayable[] EnabledButtonSEPaths {
			get {
				return new ISoundPlayable[1] { SoundConst.OKSEPath };
			}
		}
		///<summary>ボタンが無効化されたときのダイアログの理由</summary>
		string reason = string.Empty;

		///<summary>初期化</summary>
		protected override void Start() {
			base.Start();
			onClick.AddListener(GetPresentsOnPage);
			// Nothing is evaluated here; the button's state is first set when the page id list
			// next changes.
			AddEventHandlers();
		}

		//イベントハンドラを登録する
		void AddEventHandlers() {
			if (PresentBoxUIRoot.Instance == null) {
				Debug.LogError("cannot access present box UI root");
				return;
			}
			var variables = PresentBoxUIRoot.Instance.Variables;
			if (variables == null) {
				Debug.LogError("cannot access present box UI variables");
				return;
			}
			variables.PresentBoxIdsOnPage.Changing += OnPresentBoxIdsOnPageChanging;
		}

		//終了処理
		protected override void OnDestroy() {
			// Unsubscribing keeps the shared page-id event from calling into this destroyed
			// button.
			RemoveEventHandlers();
			base.OnDestroy();
		}

		//イベントハンドラを削除する
		void RemoveEventHandlers() {
			// Unlike AddEventHandlers, a missing root or missing variables is skipped here without
			// logging.
			if (PresentBoxUIRoot.Instance == null) {
				return;
			}
			var variables = PresentBoxUIRoot.Instance.Variables;
			if (variables == null) {
				return;
			}
			variables.PresentBoxIdsOnPage.Changing -= OnPresentBoxIdsOnPageChanging;
		}

		//popupで表示しているプレゼントのIdリストが変更された時のイベントハンドラ
		void OnPresentBoxIdsOnPageChanging(IEnumerable<long> ids) {
			if (CanGetPresentsOnPage(ids)) {
				SetEnabledState();
			} else {
				SetDisabledState();
			}
		}

		///<summary>プレゼント取得可能かどうか</summary>
		bool CanGetPresentsOnPage(IEnumerable<long> ids) {
			//表示の初期化
			ResetReason();

			//開封済みタブの状態なら取得不可
			if (PresentBoxUIRoot.Instance.Variables.PresentBoxGroup.Value != SelectingPresentBoxGroup.BeforeReceive) {
				// Any tab other than the unreceived one counts as an empty page; with that reason
				// added, the method returns false.
				AddReason(ReasonEmptyPage);
				return IsEmptyReason();
			}

			// Ids with no cached entry are dropped, so they count as neither card nor island in
			// the space checks below.
			var presentBoxList = ids.Select(presentBoxId => OneSceneSingletonMonoBehaviour<PresentBoxCache>.Instance.GetDataById(presentBoxId))//IDから情報を返す
				.Where(option => option.IsDefined)//空で無い情報だけ取り出す
				.Select(option => option.Get())//optionから取りだした要素を返す
				.ToList();
			int cardCount = presentBoxList.Count(present => present.IsCard);

			if (!PresentBoxUIUtility.CanGetCards(cardCount)) {
				AddReason(ReasonCardSpace);
			}

			int tileCount = presentBoxList.Count(present => present.IsIsland);

			if (!PresentBoxUIUtility.CanGetTiles(tileCount)) {
				AddReason(ReasonTileSpace);
			}

			// An empty id list adds the empty-page reason after the space checks, which run first
			// with counts of zero.
			if (ids.FirstOpt().IsEmpty)
			{
				AddReason(ReasonEmptyPage);
			}

			return IsEmptyReason();
		}

		///<summary>表示文章の初期化</summary>
		void ResetReason() {
			reason = string.Empty;
		}

		///<summary>表示文章追加</summary>
		void AddReason(string addingReason) {
			// Joining example: after "A" is added, adding "B" gives "A\nB", so each reason shows
			// on its own line of the dialog.
			if (!reason.IsNullOrEmpty()) {
				reason = "{0}\n".Fmt(reason);
			}
			reason = "{0}{1}".Fmt(reason, addingReason);
		}

		///<summary>文章が何もないかどうか</summary>
		bool IsEmptyReason() {
			return reason.IsNullOrEmpty();
		}

		///<summary>受け取りボタンを押した時のイベント</summary>
		void GetPresentsOnPage() {
			PresentBoxUIRoot.Instance.CurrentChild.ClickGetPresentsOnPageButton();
		}

		///<summary>ボタンが無効化された時のPointerClick</summary>
		protected override void OnPointerClickWhenDisabled(UnityEngine.EventSystems.PointerEventData eventData) {
			// Shows the reasons stored by the last page-id change.
			PopUp.OpenDialog(reason, gameObject.scene, null);
		}
	}
}
