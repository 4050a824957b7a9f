/*
 * Button base and three buttons for the upgrade screen. Each button subscribes at Start to both
 * the selected-id and selectable-id lists of TileUpgradeUIRoot; the change handlers only raise a
 * flag, and Update re-evaluates IsEnabled at most once per frame to switch between the enabled and
 * disabled states. Subclasses supply the click handler, which forwards to the root, and the enable
 * rule built from the selection and the bench count.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using System.Linq;

namespace Belretec.Island.UI.TileUpgrade
{
    /// <summary>
    /// 覚醒メニューのボタンを管理するクラス
    /// </summary>
    public abstract class ButtonOnTileUpgradeUI : ButtonEventTrigger
    {
        /// <summary>
        /// ボタンが押されたときの処理を登録する
        /// </summary>
        protected abstract void AddClickListener();

        /// <summary>
        /// ボタンが有効かどうかを判定する
        /// </summary>
        protected abstract bool IsEnabled();

        /// <summary>
        /// Set by either change listener and cleared in Update, so several list changes in one
        /// frame cause a single IsEnabled check.
        /// </summary>
        private bool needUpdate;

        protected override void Start()
        {
            base.Start();
            OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIds, true);
            OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.SelectableOwnedTileIds.ResistChangedListener(OnSelectableOwnedTileIds, true);

            AddClickListener();
        }

        /// <summary>
        /// 選択されている島のOwndTileIdのリストが変わったときに更新する
        /// </summary>
        private void OnSelectingOwnedTileIds(System.Collections.Generic.List<long> ownedTileIds)
        {
            needUpdate = true;
        }

        /// <summary>
        /// 候補の島のOwndTileIdのリストが変わったときに更新する
        /// </summary>
        private void OnSelectableOwnedTileIds(System.Collections.Generic.List<long> ownedTileIds)
        {
            needUpdate = true;
        }

        private void Update()
        {
            if (!needUpdate)
            {
                return;
            }
            // Cleared before IsEnabled runs, so a change raised during the check is picked up on
            // the next frame.
            needUpdate = false;

            if (IsEnabled())
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }
    }

    /// <summary>
    /// クリアボタンを管理する
    /// </summary>
    public class ClearButton : ButtonOnTileUpgradeUI
    {
        protected override void AddClickListener()
        {
            this.onClick.AddListener(OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.ClickClearButton);
        }

        protected override bool IsEnabled()
        {
            return !OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.SelectingOwnedTileIds.Empty;
        }
    }

    /// <summary>
    /// 自動選択ボタンを管理する
    /// </summary>
    public class SelectAutoButton : ButtonOnTileUpgradeUI
    {
        /// <summary>
        /// ベンチに並べる島素材の数を取得できない場合に使われるデフォルト値
        /// </summary>
        private const int BenchTileCountWhenError = 0;
        
        protected override void AddClickListener()
        {
            this.onClick.AddListener(OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.ClickSelectAutoButton);
        }

        protected override bool IsEnabled()
        {
            // With the fallback of 0, Count < 0 can never hold, so the button stays disabled when
            // the bench count is unknown. Otherwise it is enabled while the bench has a free slot
            // and at least one tile can still be added. Example: bench count 4 with 3 selected and
            // one addable id gives true; 4 selected gives false.
            return OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.SelectingOwnedTileIds.Count
                   < OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.BenchTileCount(BenchTileCountWhenError) 
                   && OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables
                         .AddableOwnedTileIds.Count() > 0;
        }
    }

    /// <summary>
    /// 覚醒ボタンを管理する
    /// </summary>
    public class UpgradeButton : ButtonOnTileUpgradeUI
    {
        /// <summary>
        /// ベンチに並べる島素材の数を取得できない場合に使われるデフォルト値
        /// </summary>
        private const int BenchTileCountWhenError = -1;
        
        protected override void AddClickListener()
        {
            this.onClick.AddListener(OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.ClickUpgradeButton);
        }

        protected override bool IsEnabled()
        {
            var selectingOwnedTileIdsEnumerable = OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.SelectingOwnedTileIds.Enumerable;
            // The fallback of -1 can never equal a list count, so upgrading stays disabled when
            // the bench count is unknown. Otherwise the bench must be exactly full and every
            // selected tile must exist in the repository and be unlocked; a missing tile counts as
            // locked.
            return selectingOwnedTileIdsEnumerable.Count()
                   == OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.BenchTileCount(BenchTileCountWhenError)
                && !selectingOwnedTileIdsEnumerable
                    .Any(ownedTileId => OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId)
                        .Map(tile => tile.IsLocked).GetOrElse(true));
        }
    }
}
