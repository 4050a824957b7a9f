/*
 * Builds the contents of the upgrade confirmation dialog. Init creates the window with the close
 * callback and the gray bottom plate, then shows two tile details side by side: the left for the
 * base tile's tile id, the right for the destinationTileId in its TileData, whose own data is
 * looked up in TileStorage. The two data records are compared to decide whether the right panel
 * plays a parameter-up effect, the material ids fill the bench, and the message states how many
 * tiles merge into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Island.UI.Common;
using Belretec.Island.UI.TileUpgrade;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI.TileUpgradeConfirmation
{
    /// <summary>
    /// 覚醒確認画面のUI（見た目）を制御する
    /// </summary>
    public class TileUpgradeConfirmationUIBuilder : MonoBehaviour
    {
        private const string Title = "覚醒確認";
        /// <summary>
        /// {0} receives the material count plus one, covering the base tile as well as the
        /// materials.
        /// </summary>
        private const string MessageFormat = "<color=#EC7E47>覚醒を行うと{0}つの島が1つになります</color>";

        [SerializeField]
        private RectTransform windowRectTransform;
        [SerializeField]
        private RectTransform bottomPlateParent;
        [SerializeField]
        private RectTransform leftTileDetailParent;
        [SerializeField]
        private RectTransform rightTileDetailParent;
        [SerializeField]
        private TileDetailBuilder tileDetailPrefab;
        [SerializeField]
        private TileUpgradeBench tileUpgradeBench;
        [SerializeField]
        private Text messageText;

        /// <summary>
        /// UIの作成
        /// 後片付けするときは破壊する
        /// </summary>
        /// <param name="solventOwnedTileId">主になる島</param>
        /// <param name="benchOwnedTileIds">留学させる島</param>
        /// <param name="onClose">閉じる時に呼び出すコールバック</param>
        public void Init(long solventOwnedTileId, List<long> benchOwnedTileIds, Action onClose)
        {
            // The window is created first and receives onClose, so its close control runs the
            // caller's callback.
            CreateWindow(onClose);
            CreateBottomPlate();

            // Every later lookup chains from this Option, so a base tile missing from the
            // repository leaves both details built with None and no effect shown.
            var solventClientTileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(solventOwnedTileId);

            var leftTileIdOption = solventClientTileOption.Map(clientTile => clientTile.TileId);
            var leftTileDetailBuilder = SetTileDetail(leftTileDetailParent, leftTileIdOption);

            var leftTileDataOption = solventClientTileOption.FlatMap(clientTile => clientTile.TileData);

            // The upgraded tile is the one named by the base tile's destinationTileId; without
            // TileData there is no right-hand id.
            var rightTileIdOption = leftTileDataOption.Map(TileData => TileData.destinationTileId);
            var rightTileDetailBuilder = SetTileDetail(rightTileDetailParent, rightTileIdOption);

            // Right-hand data is looked up in TileStorage by tile id rather than through an owned
            // tile.
            var rightTileDataOption = rightTileIdOption.FlatMap(id => TileStorage.Instance.GetDataById(id));

            SetTileDetailText(leftTileDataOption, rightTileDataOption, leftTileDetailBuilder, rightTileDetailBuilder);
            SetBench(benchOwnedTileIds);
            SetMessage(solventOwnedTileId);
        }

        /// <summary>
        /// UIのウィンドウを作成する
        /// </summary>
        /// <param name="onClose">閉じる時に呼び出すコールバック</param>
        private void CreateWindow(Action onClose)
        {
            WindowInstantiater.CreateWindow(windowRectTransform, onClose, Title);
        }        

        /// <summary>
        /// 土ブロックを作成する
        /// </summary>
        private void CreateBottomPlate()
        {
            var marblePlate = MarblePlateInstantiater.CreatePlate(bottomPlateParent);
            marblePlate.SetGrayColor();
            CornerDecorationInstantiater.CreateDecoration(marblePlate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetGrayColor();
        }

        /// <summary>
        /// 島詳細画面を作成する
        /// </summary>
        /// <param name="parent">親(DetailWindow)</param>
        /// <param name="tileId">島ID</param>
        /// <returns>島詳細画面</returns>
        private TileDetailBuilder SetTileDetail(RectTransform parent, Option<long> tileId)
        {
            var tileDetail = Instantiate(tileDetailPrefab);
            tileDetail.transform.SetParent(parent, false);
            tileDetail.Build(tileId);
            return tileDetail;
        }

        /// <summary>
        /// 島詳細画面のテキストを設定する
        /// </summary>
        /// <param name="tileOption">覚醒前の島のTileData</param>
        /// <param name="upgradedTileOption">覚醒後の島のTileData</param>
        /// <param name="tileDetail">覚醒前の島の詳細画面</param>
        /// <param name="upgradedTileDetail">覚醒後の島の詳細画面</param>
        private void SetTileDetailText(Option<TileData> tileOption, Option<TileData> upgradedTileOption, TileDetailBuilder tileDetail, TileDetailBuilder upgradedTileDetail)
        {
            // If either record is missing, the effect is skipped and both details stay as built.
            if (tileOption.IsEmpty || upgradedTileOption.IsEmpty)
            {
                return;
            }

            var tileData = tileOption.Get();
            var upgradedTileData = upgradedTileOption.Get();
            // Only production time and stockpile are compared. Example: a max stockpile of 10
            // before and 12 after plays the effect even if the production seconds match; equal
            // values in both fields play nothing.
            if ((tileData.secondsToProduceMax != upgradedTileData.secondsToProduceMax)
                || (tileData.maxStockpile != upgradedTileData.maxStockpile))
            {
                upgradedTileDetail.ShowParameterUpEffect();
            }
        }

        /// <summary>
        /// tileUpgradeBenchにデータを渡す
        /// </summary>
        /// <param name="benchOwnedTileIds">benchに並べる素材となるOwnedTileのtileIdのリスト</param>
        private void SetBench(List<long> benchOwnedTileIds) {
            // Passing the list's own count as the maximum makes every slot hold a material, so no
            // blank slots appear.
            tileUpgradeBench.Init(benchOwnedTileIds.Count, benchOwnedTileIds);
        }

        /// <summary>
        /// メッセージを設定する
        /// </summary>
        /// <param name="solventOwnedTileId">ベースになる島</param>
        private void SetMessage(long solventOwnedTileId)
        {
            // Example: a required material count of 3 gives 3 + 1 = 4 tiles becoming one; when the
            // count cannot be read, 0 + 1 = 1 is shown.
            messageText.text
                = string.Format(MessageFormat, IslandUtility.GetBenchTileCountToUpgrade(solventOwnedTileId).GetOrElse(0) + 1);
        }
    }
}
