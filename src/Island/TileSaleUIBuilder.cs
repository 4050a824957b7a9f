/*
 * Builds the sale confirmation window when it starts. It frames the window, price board and list
 * area, shows the total sale price, and fills the list with the tiles being sold. Each warning
 * check box is shown only when it applies. All data comes from root.Caller, which
 * TileSaleUICanvas.Open sets through root.Init right after opening the prefab.
 */
using System.Linq;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    public class TileSaleUIBuilder : MonoBehaviour
    {
        private const string Title = "売却確認";

        [SerializeField] private TileSaleUIRoot root;
        [SerializeField] private RectTransform windowRectTransform;
        [SerializeField] private RectTransform pricePaperRectTransform;
        [SerializeField] private Text priceText;
        [SerializeField] private GameObject placedTilesCheckBoxObject;
        [SerializeField] private GameObject rareTilesCheckBoxObject;
        [SerializeField] private TileSaleView tileSaleView;
        [SerializeField] private RectTransform scrollViewBaseRectTransform;

        public bool CanSellPlacedTiles { get; protected set; }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            CreateWindow();
            CreateScrollViewBase();

            // Formats the total with group separators and no decimals, so 12500 shows as 12,500 in
            // a culture whose group separator is a comma.
            priceText.text = "{0:#,0}".Fmt(ComputeTilePlice());

            //売却対象の島がリストに表示されるように渡す
            tileSaleView.Init(root.Caller.BeingSoldOwnedTileIds);

            SetCheckBoxActive();
        }

        /// <summary>
        /// 売却対象の島の金額を合計して返す
        /// </summary>
        /// <returns></returns>
        private int ComputeTilePlice()
        {
            // Ids missing from the repository, or tiles without tile data, are skipped rather than
            // counted. For example, tiles with sell values 300 and 200 plus one unknown id sum to
            // 500.
            return root.Caller.BeingSoldOwnedTileIds
                .Select(ownedTileId => ClientTileRepository.Instance.Get(ownedTileId))
                .Where(option => option.IsDefined)
                .Select(option => option.Get().TileData)
                .Where(option => option.IsDefined)
                .Sum(option => option.Get().sellValue);
        }

        private void CreateWindow()
        {
            //ウィンドウ生成
            var windowBehaviour = WindowInstantiater.CreateWindow(windowRectTransform, () => { root.Close(); },
                Title);

            windowBehaviour.ShowBottomBar(true);

            //値段表示板生成
            PaperWindowInstantiater.CreateWindow(pricePaperRectTransform);
        }

        private void CreateScrollViewBase()
        {
            InnerWindowInstantiater.CreateWindow(scrollViewBaseRectTransform);
        }

        private void SetCheckBoxActive()
        {
            // The placed box appears only if some tile in the sale is on display. The rare box
            // appears if some tile is rare or its rank data cannot be resolved.
            placedTilesCheckBoxObject.SetActive(root.BeingSoldOwnedTilesExistInDisplay());
            rareTilesCheckBoxObject.SetActive(root.BeingSoldOwnedTilesContainRareTiles());
        }
    }
}
