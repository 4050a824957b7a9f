/*
 * Manages the deck editor's bench, a SelectionCollector, against the card lists that
 * DeckEditorRoot reads from its caches. SetBench must come first, because loading, comparing and
 * validation all go through bench. SetDeck and SetFavorite copy a cached list into the bench and
 * refresh it. IsDeckChanged and IsFlauntChanged compare the bench with the same lists to detect
 * unsaved edits. The palette methods decide whether a card may be picked and which ribbon its
 * palette item shows.
 */
using Belretec.Card.UI.Selection;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Card.UI.DeckEditor
{
    /// <summary>
    /// 武将デッキ編集SelectManager
    /// </summary>
    public class DeckEditorSelectManager : SelectManager
    {
        /// <summary>
        /// Deckが変化したときのデリゲート
        /// </summary>
        public delegate void SelectingDeckChangedEventHandler(long deckId);

        /// <summary>
        /// デッキが変化したときに呼び出されるイベントハンドラ
        /// </summary>
        public event SelectingDeckChangedEventHandler onSelectingDeckChanged;

        /// <summary>
        /// Deckが実際にサーバに保存されたときのデリゲート
        /// </summary>
        public delegate void DeckSavedEventHandler(long deckId);

        /// <summary>
        /// デッキが保存されたときに呼び出されるイベントハンドラ
        /// </summary>
        public event DeckSavedEventHandler DeckSaved;

        /// <summary>
        /// デッキなら武将がベンチ重複していいか 表示用は気にしない
        /// </summary>
        public override bool CanSelectPalette(long ownedCardId)
        {
            // Only the slot selected last is checked. The card is refused when that slot already
            // holds the same ownedCardId; for example, a slot holding 42 rejects 42 but accepts 7.
            // An empty slot accepts any card.
            var index = LastSelectedBenchIndex.Value;
            var benchCardIdList = GetNullableBenchCardIdList();

            var selectedBenchItemId = benchCardIdList[index];
            return selectedBenchItemId != ownedCardId || selectedBenchItemId == null;
        }

        /// <summary>
        /// デッキはベンチが変更できる
        /// </summary>
        public override bool CanSelectBench(int benchId)
        {
            return true;
        }
        
        /// <summary>
        /// SelectionCollectorを設定し、ベンチを更新する
        /// </summary>
        /// <param name="bench"></param>
        public void SetBench(SelectionCollector bench)
        {
            // Replaces the collector and refreshes it at once. SetDeck, SetFavorite, the change
            // checks and IsCompletedPreparationForBattle all use this field.
            this.bench = bench;
            UpdateBench();
        }

        /// <summary>
        /// 現在のデッキID
        /// </summary>
        public long CurrentDeckId { get; protected set; }

        public void SetDeck(long deckId)
        {
            // Set first, so onSelectingDeckChanged listeners and later IsDeckChanged calls see the
            // new deck.
            CurrentDeckId = deckId;
            var idList = DeckEditorRoot.Instance.GetOwnedCardIdListByDeckId(deckId);
            for (var i = 0; i < idList.Count; i++)
            {
                // Each slot is written with SetValueWithoutUpdate, and UpdateBench is called once
                // after the loop.
                bench.SetValueWithoutUpdate(i, idList[i]);
            }

            UpdateBench();
            onSelectingDeckChanged?.Invoke(deckId);
        }

        /// <summary>
        /// お気に入りデッキをベンチに反映
        /// </summary>
        public void SetFavorite()
        {
            // -1 is stored in place of a deck id while the favorite list is on the bench. Unlike
            // SetDeck, this does not raise onSelectingDeckChanged.
            CurrentDeckId = -1;
            var idList = DeckEditorRoot.Instance.GetOwnFlauntCardIdList();
            for (var i = 0; i < idList.Count; i++)
            {
                bench.SetValueWithoutUpdate(i, idList[i]);
            }

            UpdateBench();
        }

        /// <summary>
        /// 変更を保存する
        /// </summary>
        public void SelectedDeckToSave(long deckId)
        {
            CurrentDeckId = deckId;
            // Clears any selection, then reloads the bench from the cached deck, dropping bench
            // edits that were not saved.
            ChangeStateNone();
            ResetDeck();
        }

        /// <summary>
        /// リストタップによるデッキ変更
        /// </summary>
        public void ResetDeck()
        {
            // Reloads the bench from DecksCache for CurrentDeckId, overwriting unsaved edits and
            // raising onSelectingDeckChanged through SetDeck.
            SetDeck(CurrentDeckId);
        }

        /// <summary>
        /// 保存完了時に呼び出されるメッセージ
        /// 通信による非同期性を避ける意味でも外から呼びたい
        /// </summary>
        public void SaveDeckAfter()
        {
            // Only raises DeckSaved with CurrentDeckId and saves nothing itself, so the caller
            // invokes it after the server save has finished.
            DeckSaved?.Invoke(CurrentDeckId);
        }

        /// <summary>
        /// DB上のデッキと現在のベンチが違うかどうか
        /// </summary>
        public bool IsDeckChanged()
        {
            var saveIdList = DeckEditorRoot.Instance.GetOwnedCardIdListByDeckId(CurrentDeckId);
            return BenchComparison(saveIdList);
        }

        /// <summary>
        /// DB上の表示用デッキと現在のベンチが違うかどうか
        /// </summary>
        public bool IsFlauntChanged()
        {
            var saveIdList = DeckEditorRoot.Instance.GetOwnFlauntCardIdList();
            return BenchComparison(saveIdList);
        }

        /// <summary>
        /// 保存済みのリストと現在のベンチが違うかどうか
        /// </summary>
        private bool BenchComparison(List<long?> savedIdList)
        {
            // Different lengths count as changed. Otherwise slots are compared with lifted
            // nullable equality, where null equals null and null differs from any id. Example:
            // saved [101, null, 205, null, null] against bench [101, null, 205, null, 300] differs
            // at index 4 and returns true.
            var currentBenchIdList = bench.GetSelectionNullableList();

            if (savedIdList.Count != currentBenchIdList.Count)
                return true;

            for (var i = 0; i < savedIdList.Count; i++)
            {
                long? a = savedIdList[i];
                long? b = currentBenchIdList[i];

                if (a != b)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 特撃編成が完了しているか
        /// </summary>
        public bool IsCompletedPreparationForBattle()
        {
            // Every slot must pass OwnedCardInfo.IsValidId. An empty selection list counts as
            // complete, because the loop never returns false.
            foreach (var ownedCardId in bench.GetSelectionList())
            {
                if (!OwnedCardInfo.IsValidId(ownedCardId))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// パレットの武将を枠内にセットする）
        /// </summary>
        public void SetToBench(int benchIndex, long paletteItem)
        {
            ExchangeBenchItem(benchIndex, paletteItem);
        }

        /// <summary>
        /// デッキなら武将ありベンチパレットとなしになる
        /// </summary>
        public override PaletteItemParameter GetPaletteItemParameter(long ownedCardId)
        {
            // There are three cases, checked in order: the card is in the slot being selected, it
            // is in some other bench slot, or it is not on the bench.
            var benchIndex = SelectingBenchIndex;
            if (benchIndex != null && GetBenchCardId(SelectingBenchIndex.Value) == ownedCardId)
                return new PaletteItemParameterSelectingDeckRibbon(this, ownedCardId);
            // 武将ありベンチパレットに変更
            if (ExistsOwnedCardInBench(ownedCardId))
                return new PaletteItemParameterDeckRibbon(this, ownedCardId, false);
            // 武将なしパレットに変更
            return new PaletteItemParameterNoSet(PaletteItemState.Selectable);
        }
    }
}
