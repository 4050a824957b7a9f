/*
 * Setup pieces for the upgrade screen. TileUpgradeUIArgument carries the base owned-tile id used
 * to open it, and TileUpgradeUIParameter supplies the plane-UI settings such as prefab path, title
 * image and subtitle. TileUpgradeUIBuilder.Init assembles the screen: decorated button plate,
 * scroll-view frame, scroll bar tied to the scroll view, tile detail for the base tile, the
 * material-count message and a sort-and-filter button bound to TileUpgradeUIRoot.
 */
using Belretec.Constants;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using UnityEngine.Rendering;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Home;
using Belretec.Island.UI.Common;
using Elrezo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Belretec.Island.UI.TileScroll;

namespace Belretec.Island.UI.TileUpgrade
{
    /// <summary>
    /// 覚醒画面を開くときの引数
    /// </summary>
    public class TileUpgradeUIArgument
    {
        public TileUpgradeUIArgument(long ownedTileId)
        {
            this.OwnedTileId = ownedTileId;
        }

        /// <summary>
        /// Set only by the constructor here; the protected setter leaves derived classes able to
        /// change it.
        /// </summary>
        public long OwnedTileId { get; protected set; }
    }

    /// <summary>
    /// 覚醒画面のUIを構築する
    /// </summary>
    public class TileUpgradeUIBuilder : MonoBehaviour
    {
        [SerializeField]
        private RectTransform titleRectTransform;
        [SerializeField]
        private RectTransform buttonPlateRectTransform;

        [SerializeField]
        private RectTransform scrollViewBaseRectTransform;
        [SerializeField]
        private RectTransform tileDetailParent;
        [SerializeField]
        private TileDetailBuilder tileDetailPrefab;
        [SerializeField]
        private RectTransform scrollBarParent;
        [SerializeField]
        private TileUpgradeScrollViewRoot scrollViewRoot;
        [SerializeField]
        private ScrollBar scrollBarPrefab;
        [SerializeField]
        private Text messageText;

        [SerializeField]
        private TileUpgradeUIRoot root;
        [SerializeField]
        private SortAndFilterButtonRoot sortAndFilterButtonPrefab;

        /// <summary>
        /// Rich-text template built once when the class is initialised; the highlight colour comes
        /// from TextColorConst and {0} is filled with the number of material tiles.
        /// </summary>
        private static readonly string MessageFormat
            = "<color=" + TextColorConst.ColorDictinoary[TextColorEnum.HighlightingWhiteBack].Hexadecimal + ">"
              + "同じ島{0}個"
              + "</color>"
              + "を素材として選択してください";

        public void Init(long ownedTileId)
        {
            CreatePlate();
            CreateScrollViewBase();
            CreateScrollBar();
            // Looks up the base tile's tile id; if the owned id is not in the repository, the
            // detail view is built with None.
            var tileIdOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId).Map(clientTile => clientTile.TileId);
            CreateTileDetail(tileIdOption);
            SetMessage(ownedTileId);
            CreateSortAndFilterButton();
        }

        private void CreatePlate()
        {
            var marblePlate = MarblePlateInstantiater.CreatePlate(buttonPlateRectTransform);
            marblePlate.SetHalfGrayColor();
            // Corners are set through chained calls: grass on two diagonal corners, plain on the
            // other two, then grayed to match the half-gray plate.
            CornerDecorationInstantiater.CreateDecoration(marblePlate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();
        }

        /// <summary>
        /// スクロールビューの背景を作成する
        /// </summary>
        private void CreateScrollViewBase()
        {
            CommonUIInstantiater.PillarTopBar(scrollViewBaseRectTransform);
            CommonUIInstantiater.PillarBottomBar(scrollViewBaseRectTransform);
            CommonUIInstantiater.LeftCardListPillar(scrollViewBaseRectTransform);
            CommonUIInstantiater.RightCardListPillar(scrollViewBaseRectTransform);
        }

        /// <summary>
        /// スクロールバーを作成する
        /// </summary>
        private void CreateScrollBar()
        {
            // Without a prefab the screen is built without a scroll bar and nothing is logged.
            if (scrollBarPrefab == null)
            {
                return;
            }

            var scrollBar = Instantiate(scrollBarPrefab);
            scrollBar.transform.SetParent(scrollBarParent, false);
            // The bar drives the scroll view exposed by the serialized TileUpgradeScrollViewRoot,
            // so that reference has to be assigned.
            scrollBar.SetScrollView(scrollViewRoot.ScrollView);
        }

        /// <summary>
        /// 島詳細画面を作成する
        /// </summary>
        /// <param name="tileId">島ID</param>
        private void CreateTileDetail(Option<long> tileId)
        {
            // A missing prefab silently skips the detail panel.
            if (tileDetailPrefab == null)
            {
                return;
            }

            var tileDetail = Instantiate(tileDetailPrefab);
            tileDetail.transform.SetParent(tileDetailParent, false);
            tileDetail.Build(tileId);
        }

        /// <summary>
        /// メッセージを設定する
        /// </summary>
        /// <param name="ownedTileId">ベースになる島</param>
        private void SetMessage(long ownedTileId)
        {
            // 覚醒の素材になる島の数が設定ファイルから取得できないときに使われるデフォルトの値
            var benchTileCountWhenError = 0;

            // Example: a required count of 3 puts 3 into the highlighted text; if the count cannot
            // be read, 0 is shown.
            messageText.text = string.Format(MessageFormat, IslandUtility.GetBenchTileCountToUpgrade(ownedTileId).GetOrElse(benchTileCountWhenError));
        }

        /// <summary>
        /// ソートとフィルタボタンを作成する
        /// </summary>
        private void CreateSortAndFilterButton()
        {
            // Unlike the scroll bar and detail prefabs, a missing sort-and-filter prefab is logged
            // as an error before skipping.
            if (sortAndFilterButtonPrefab == null)
            {
                Debug.LogError("sort and filter button prefab is null");
                return;
            }

            var sortAndFilterButton = Instantiate(sortAndFilterButtonPrefab);
            sortAndFilterButton.transform.SetParent(titleRectTransform, false);
            // The button is bound to the scene's TileUpgradeUIRoot, which has to exist when Init
            // runs.
            sortAndFilterButton.Init(OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance);
        }
    }

    /// <summary>
    /// 覚醒画面のパラメータ
    /// </summary>
    public class TileUpgradeUIParameter : PlaneUIParameter
    {
        /// <summary>
        /// Settings read by the plane UI system: the upgrade screen hides the user status UI and
        /// shows a modal panel behind it.
        /// </summary>
        public override bool ShowsUserStatusUI => false;
        protected override string UIPath => "Prefabs/Island/UI/TileUpgradeUI";
        public override string TitleImagePath => "Common/TitleBar/TileUpgrade";
        public override string SubTitleString => "島を覚醒させるための素材を選択してください";
        public override bool ShowsModalPanel => true;
    }
}
