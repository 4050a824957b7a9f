/*
 * Holds the state of the sale confirmation screen: the caller that supplied the tiles being sold,
 * plus two opt-in flags for selling placed and rare tiles. The check boxes flip these flags and
 * call UpdateUI, which also runs at start and on every repository change. UpdateUI enables the OK
 * button only when each risk present in the sale has been accepted and no tile is locked. OK
 * forwards to the caller and hides the canvas, while cancel and close only hide it.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Island
{
    public class TileSaleUIRoot : IslandSingletonMonoBehaviour<TileSaleUIRoot>
    {
        [SerializeField] private TileSaleUICanvas uiCanvas;
        [SerializeField] private OKButtonEventTrigger okButton;

        public ITileSaleUICaller Caller { get; protected set; }

        public bool CanSellPlacedTiles { get; protected set; }

        public bool CanSellRareTiles { get; protected set; }

        private void Awake()
        {
            // Both flags start off for each new screen, so the user must opt in to selling placed
            // or rare tiles.
            CanSellPlacedTiles = false;
            CanSellRareTiles = false;
        }

        private void Start()
        {
            // Caller must already be set here, because UpdateUI and both queries read it directly.
            UpdateUI();
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }
        protected override void OnDestroy()
        {
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }

            // The handler is removed before the base singleton teardown runs.
            base.OnDestroy();
        }
        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            UpdateUI();
        }
        /// <summary>
        /// 売却タイトルが開かれる際に呼ばれる
        /// </summary>
        /// <param name="caller"></param>
        public void Init(ITileSaleUICaller caller)
        {
            Caller = caller;
        }

        /// <summary>
        /// 閉じるボタンが押下された時
        /// </summary>
        public void Close()
        {
            uiCanvas.Hide();
        }

        /// <summary>
        /// OKボタンが押下された時
        /// </summary>
        public void ClickOKButton()
        {
            // Because Caller is checked, OK still hides the screen even when no caller was set.
            if (Caller != null)
            {
                Caller.ClickOKButton();
            }

            uiCanvas.Hide();
        }

        /// <summary>
        /// Cancelボタンが押下された時
        /// </summary>
        public void ClickCancelButton()
        {
            uiCanvas.Hide();
        }

        /// <summary>
        /// 設置済みの島が売却対象の場合にOKボタンが押せるかの判定
        /// </summary>
        public void ClickPlacedTilesCheckBox()
        {
            CanSellPlacedTiles = !CanSellPlacedTiles;
        }

        /// <summary>
        /// レア島が売却対象の場合にOKボタンが押せるかの判定
        /// </summary>
        public void ClickRareTilesCheckBox()
        {
            CanSellRareTiles = !CanSellRareTiles;
        }

        /// <summary>
        /// UIを更新する
        /// 　設置済み、レアそれぞれのチェックボックスがオフの時、
        /// 　売却対象の島に設置済み/レアが存在するならボタンを押下不能にする。
        /// </summary>
        public void UpdateUI()
        {
            bool canSell;

            // Traced: with both flags off, a sale of one placed, non-rare tile fails this test and
            // disables OK. Ticking the placed box passes this test, the rare test then passes
            // because no tile is rare, and OK is enabled only if no tile in the sale is locked.
            if (CanSellPlacedTiles == true || BeingSoldOwnedTilesExistInDisplay() == false)
            {
                if (CanSellRareTiles == true || BeingSoldOwnedTilesContainRareTiles() == false)
                {
                    // A tile missing from the repository counts as locked, so any unknown id keeps
                    // OK disabled.
                    canSell = Caller.BeingSoldOwnedTileIds.Any(ownedTileId =>
                        ClientTileRepository.Instance.Get(ownedTileId)
                            .Map<bool>(tile => tile.IsLocked)
                            .GetOrElse(true)) == false;
                }
                else
                {
                    canSell = false;
                }
            }
            else
            {
                canSell = false;
            }

            okButton.SetEnabledState(canSell);
        }

        public bool BeingSoldOwnedTilesExistInDisplay()
        {
            // True when at least one tile in the sale is currently placed in the island display.
            return Caller.BeingSoldOwnedTileIds.Any(ownedTileId =>
                ClientTileRepository.Instance.ExistsInDisplay(ownedTileId));
        }

        public bool BeingSoldOwnedTilesContainRareTiles()
        {
            // A missing tile, missing tile data or missing rank data all count as rare, which
            // forces the rare box to be shown and ticked before OK can enable.
            return Caller.BeingSoldOwnedTileIds.Any(ownedTileId =>
                ClientTileRepository.Instance.Get(ownedTileId)
                    .FlatMap<TileData>(clientTile => clientTile.TileData)
                    .FlatMap<TileRankData>(tileData => tileData.TileRankData)
                    .Map<bool>(tileRankData => tileRankData.isRare)
                    .GetOrElse(true));
        }
    }
}
