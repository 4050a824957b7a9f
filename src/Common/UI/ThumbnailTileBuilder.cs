/*
 * Fills in a thumbnail tile UI element from a parameter object that describes one tile, either an
 * owned tile looked up in the client tile repository or a tile from the master tile table. Build
 * reads each value from the parameter and applies it in turn: font scaling, thumbnail and frame
 * sprites, status marks, production-type band and child thumbnail, sill colour, then the selecting
 * and disabled covers. The thumbnail and frame sprites load asynchronously. Each load records the
 * path it is waiting for, so a late callback from an older request is dropped, and a dummy image
 * stays up until both loads report done. Because loaded paths and font sizes are kept between
 * calls, one builder can be rebuilt for another tile and only reloads what changed.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Storage;
using Belretec.Island;
using AssetFileLoaders;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI {
    /// <summary>
    /// サムネイルタイルビルダー
    /// </summary>
    public class ThumbnailTileBuilder : PartsBuilder.BuilderBase<ThumbnailTileParameter> {

        /// <summary>
        /// Tile height that the serialized font sizes are tuned for. ArrangeFontSize scales each
        /// font by the actual tile height divided by this value.
        /// </summary>
        private const float ThumbnailOriginalHeight = 160f;

        /// <summary>
        /// 読み込み済みのサムネイルアセットのパス
        /// </summary>
        private string loadedThumbnailPath = string.Empty;

        /// <summary>
        /// 読み込み中のサムネイルアセットのパス
        /// </summary>
        private string loadingThumbnailPath = string.Empty;

        /// <summary>
        /// 読み込み済みのフレームアセットのパス
        /// </summary>
        private string loadedFramePath = string.Empty;

        /// <summary>
        /// 読み込み中のフレームアセットのパス
        /// </summary>
        private string loadingFramePath = string.Empty;

        /// <summary>
        /// フレームの準備ができているかどうか
        /// </summary>
        private bool __isFramePrepared = false;

        /// <summary>
        /// サムネイルの準備ができているかどうか
        /// </summary>
        private bool __isThumbnailPrepared = false;

        /// <summary>
        /// フォントサイズを調整するテキストの配列
        /// </summary>
        [SerializeField]
        private Text[] arrangedFontSizeTexts;

        /// <summary>
        /// カラーに合わせる横棒のイメージ
        /// </summary>
        [SerializeField]
        private Image sillImage = null;

        /// <summary>
        /// フレームイメージ
        /// </summary>
        [SerializeField]
        private Image frameImage = null;

        /// <summary>
        /// サムネイルイメージ
        /// </summary>
        [SerializeField]
        private Image thumbnailImage = null;

        /// <summary>
        /// 生産種別の帯画像
        /// </summary>
        [SerializeField]
        private Image productionBandImage = null;

        /// <summary>
        /// 生産種別テキスト
        /// </summary>
        [SerializeField]
        private Text productionText = null;

        /// <summary>
        /// 生産種別サムネイルの親
        /// </summary>
        [SerializeField]
        private RectTransform productionParent = null;

        /// <summary>
        /// 生産種別サムネイルのプレハブ
        /// </summary>
        [SerializeField]
        private PartsBuilder.ThumbnailProductionTypeBuilder thumbnailProductionTypePrefab = null;

        /// <summary>
        /// 拡張されているかどうか
        /// </summary>
        [SerializeField]
        private Image upgradedImage = null;

        /// <summary>
        /// 設置されているかどうか
        /// </summary>
        [SerializeField]
        private Image placedImage = null;

        /// <summary>
        /// 売却中
        /// </summary>
        [SerializeField]
        private Image beingSoldImage = null;

        /// <summary>
        /// 無効化カバー
        /// </summary>
        [SerializeField]
        private Image disabledCoverImage = null;

        /// <summary>
        /// 選択済みカバー
        /// </summary>
        [SerializeField]
        private Image selectingCoverImage = null;

        /// <summary>
        /// 選択済みカバーテキスト
        /// </summary>
        [SerializeField]
        private Text selectingCoverText = null;

        /// <summary>
        /// ロック中
        /// </summary>
        [SerializeField]
        private Image lockImage = null;

        /// <summary>
        /// ダミーイメージ
        /// </summary>
        [SerializeField]
        private Image dummyImage = null;

        /// <summary>
        /// 直前のダミーイメージの有効状態
        /// </summary>
        private bool? previousDummyEnabled = null;

        /// <summary>
        /// 生産種別サムネイル
        /// </summary>
        private PartsBuilder.ThumbnailProductionTypeBuilder productionTypeThumbnail = null;

        /// <summary>
        /// フォントサイズの辞書（実行時にサイズを変更するので保持しておく）
        /// </summary>
        private Dictionary<Text, int> fontSizeDictionary = null;

        /// <summary>
        /// 準備済みか
        /// </summary>
        private bool IsImagePrepared {
            get {
                // True only after both the frame load and the thumbnail load have finished,
                // whether or not either produced a sprite.
                return IsFramePrepared && IsThumbnailPrepared;
            }
        }

        /// <summary>
        /// フレームイメージの準備ができているかどうか
        /// </summary>
        private bool IsFramePrepared {
            get {
                return __isFramePrepared;
            }
            // Every assignment, even one to the same value, reruns UpdateImageEnabled. That method
            // skips the work itself when the dummy state has not changed.
            set {
                __isFramePrepared = value;
                UpdateImageEnabled();
            }
        }

        /// <summary>
        /// サムネイルイメージの準備ができているかどうか
        /// </summary>
        private bool IsThumbnailPrepared {
            get {
                return __isThumbnailPrepared;
            }
            set {
                __isThumbnailPrepared = value;
                UpdateImageEnabled();
            }
        }

        /// <summary>
        /// 必要に応じて隠すオブジェクトを列挙する
        /// </summary>
        IEnumerable<GameObject> EnumerateHiddenObject() {
            // The lock mark's GameObject is hidden while the dummy is shown, so a locked tile
            // shows its lock only once both images are ready. SetLock separately toggles the Image
            // component.
            yield return this.lockImage.gameObject;
        }

        /// <summary>
        /// ダミーとの切り替えをする
        /// </summary>
        private void UpdateImageEnabled() {
            // The dummy covers the tile whenever either sprite is still loading.
            var isDummyEnabled = !this.IsImagePrepared;
            // previousDummyEnabled starts null, so the first call always applies the state. Later
            // calls return early when the state is unchanged, avoiding repeated SetActive calls.
            if (this.previousDummyEnabled == isDummyEnabled && this.previousDummyEnabled != null) {
                return;
            }
            this.previousDummyEnabled = isDummyEnabled;
            this.dummyImage.enabled = isDummyEnabled;
            foreach (var hiddenObject in this.EnumerateHiddenObject()) {
                hiddenObject.SetActive(!isDummyEnabled);
            }
        }

        /// <summary>
        /// 構築を実行する
        /// </summary>
        public override void Build(ThumbnailTileParameter thumbnailTile) {
            // フォントサイズを調整する
            this.ArrangeFontSize();

            // Both options are empty when the parameter has no tile data. The frame and treasure
            // steps below then either leave their parts as they are or use defaults.
            var tileRankDataOpt = thumbnailTile.TileData.FlatMap(tile => tile.TileRankData);
            var treasureDataOpt = thumbnailTile.TileData.FlatMap(tile => BaseStorage<TreasureStorage, TreasureData>.Instance.GetDataById(tile.treasureType));

            this.SetThumbnail(thumbnailTile.TileData);
            this.SetUpgradedImage(thumbnailTile.IsUpgraded);
            this.SetPlacedImage(thumbnailTile.IsPlaced);
            this.SetBeingSoldImage(thumbnailTile.IsBeingSold);
            this.SetLock(thumbnailTile.IsLocked);
            this.SetFrameImage(tileRankDataOpt);
            this.SetProductionTypeThumbnail(thumbnailTile.TileData, thumbnailTile.WithProductionType);
            this.SetProductionTypeName(treasureDataOpt, thumbnailTile.WithProductionType);
            this.SetSillColor(treasureDataOpt);
            this.SetSelectingCover(thumbnailTile.SelectingIndex);
            this.SetDisabledCover(thumbnailTile.IsEnabled);
        }

        /// <summary>
        /// タイルIDを指定して構築する
        /// </summary>
        public void BuildByTileId(long tileId, bool withProductionType) {
            // The parameter built here reports every status flag as false, has no selection and
            // stays enabled unless changed.
            this.Build(new ThumbnailTileParameterByTileId(tileId, withProductionType));
        }

        /// <summary>
        /// フォントサイズを調整する
        /// </summary>
        private void ArrangeFontSize() {
            // Sizes are computed only on the first call, from the serialized font sizes and the
            // tile's current height, and are then cached. Recomputing from text.fontSize after it
            // was already scaled would scale the text again on each Build. Example: a height of 80
            // and a fontSize of 20 give floor(20 * 80 / 160) = 10.
            if (this.fontSizeDictionary == null) {
                var currentHeight = (this.transform as RectTransform).rect.height;
                this.fontSizeDictionary = this.arrangedFontSizeTexts.ToDictionary(text => text, text => Mathf.FloorToInt(text.fontSize * currentHeight / ThumbnailOriginalHeight));
            }
            // Every Build reapplies the cached sizes, which restores them if anything else changed
            // the texts in between.
            this.fontSizeDictionary.ToList().ForEach((pair) => {
                pair.Key.fontSize = pair.Value;
            });
        }

        /// <summary>
        /// サムネイルを設定する
        /// </summary>
        private void SetThumbnail(Option<TileData> tileOption) {
            // With no tile data, the previous sprite and the prepared state stay as they are.
            if (tileOption.IsEmpty) {
                return;
            }
            var path = tileOption.Get().TileImagePath;
            // The path matches the sprite already shown, so nothing is reloaded and rebuilding an
            // unchanged tile does not flicker.
            if (path == this.loadedThumbnailPath) {
                return;
            }
            // Clearing the loaded path and marking the thumbnail not prepared brings up the dummy
            // until the new sprite arrives. The loading path marks which request is current.
            this.loadedThumbnailPath = string.Empty;
            this.loadingThumbnailPath = path;
            this.IsThumbnailPrepared = false;
            this.thumbnailImage.enabled = false;
            CoroutineRunner.Instance.SafeStartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(path, (spriteOption) => {
                // A newer SetThumbnail call has replaced loadingThumbnailPath, so this result
                // belongs to an older request. It is dropped without touching the image or the
                // prepared flag.
                if (this.loadingThumbnailPath != path) {
                    return;
                }
                // If loading fails, the image stays disabled and loadedThumbnailPath stays
                // cleared, so a later Build with the same path tries the load again.
                if (spriteOption.IsDefined) {
                    this.thumbnailImage.sprite = spriteOption.Get();
                    this.thumbnailImage.enabled = true;
                    this.loadedThumbnailPath = path;
                }
                // Set even when loading failed, so the dummy is removed instead of being kept
                // forever.
                this.IsThumbnailPrepared = true;
            }));
        }

        /// <summary>
        /// 拡張されていることを示すマークのオンオフ
        /// </summary>
        private void SetUpgradedImage(Option<bool> isUpgraded) {
            // A missing value counts as false and hides the mark. The placed, being-sold and lock
            // marks below follow the same rule.
            this.upgradedImage.enabled = isUpgraded.GetOrElse(false);
        }

        /// <summary>
        /// 設置されていることを示すマークのオンオフ
        /// </summary>
        private void SetPlacedImage(Option<bool> isPlaced) {
            this.placedImage.enabled = isPlaced.GetOrElse(false);
        }

        /// <summary>
        /// 売却中であることを示すマークのオンオフ
        /// </summary>
        private void SetBeingSoldImage(Option<bool> isBeingSold) {
            this.beingSoldImage.enabled = isBeingSold.GetOrElse(false);
        }

        /// <summary>
        /// ロックされていることを示すマークのオンオフ
        /// </summary>
        private void SetLock(Option<bool> isLocked) {
            // Only the Image component is toggled here. Its GameObject's active state is driven by
            // UpdateImageEnabled.
            this.lockImage.enabled = isLocked.GetOrElse(false);
        }

        /// <summary>
        /// フレーム画像を設定する
        /// </summary>
        private void SetFrameImage(Option<TileRankData> tileRankOption) {
            // Frame loading mirrors SetThumbnail, keyed by the rank's FrmaeImagePath instead.
            if (tileRankOption.IsEmpty) {
                return;
            }
            var path = tileRankOption.Get().FrmaeImagePath;
            if (path == this.loadedFramePath) {
                return;
            }
            this.loadedFramePath = string.Empty;
            this.loadingFramePath = path;
            this.IsFramePrepared = false;
            this.frameImage.enabled = false;
            CoroutineRunner.Instance.SafeStartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(path, (spriteOption) => {
                // Drops results of superseded frame requests, as the thumbnail callback does.
                if (this.loadingFramePath != path) {
                    return;
                }
                if (spriteOption.IsDefined) {
                    this.frameImage.sprite = spriteOption.Get();
                    this.frameImage.enabled = true;
                    this.loadedFramePath = path;
                }
                // Marks the frame finished even without a sprite, so the dummy can clear once the
                // thumbnail is also done.
                this.IsFramePrepared = true;
            }));
        }

        /// <summary>
        /// 生産種別サムネイルを設定する
        /// </summary>
        private void SetProductionTypeThumbnail(Option<TileData> tileOption, bool withProductionType) {
            // Without tile data, or when the production type is not wanted, any existing child
            // thumbnail is hidden rather than destroyed, so it can be reused by a later Build.
            if (tileOption.IsEmpty || !withProductionType) {
                if (this.productionTypeThumbnail != null) {
                    this.productionTypeThumbnail.gameObject.SetActive(false);
                }
                return;
            }
            // Created lazily on first use. It is reactivated here in case it was hidden earlier.
            if (this.productionTypeThumbnail == null) {
                this.productionTypeThumbnail = GameObject.Instantiate(this.thumbnailProductionTypePrefab);
                // Passing false as the second argument keeps the prefab's local layout under
                // productionParent instead of preserving its world position.
                this.productionTypeThumbnail.transform.SetParent(this.productionParent, false);
            }
            this.productionTypeThumbnail.gameObject.SetActive(true);
            this.productionTypeThumbnail.Build(tileOption.Get());
        }

        /// <summary>
        /// 生産種別名を設定する
        /// </summary>
        private void SetProductionTypeName(Option<TreasureData> treasureOption, bool withProductionType) {
            // The band follows the flag alone. With the flag on but no treasure data, the band
            // shows with empty text.
            this.productionBandImage.enabled = withProductionType;
            if (withProductionType) {
                this.productionText.text = treasureOption.Map(treasure => treasure.name).GetOrElse(string.Empty);
            } else {
                this.productionText.text = string.Empty;
            }
        }

        /// <summary>
        /// 横棒イメージの色を設定する
        /// </summary>
        private void SetSillColor(Option<TreasureData> treasureOption) {
            // Gray is used when there is no tile, or when no treasure entry exists for the tile's
            // treasure type.
            var color = treasureOption.Map(treasure => treasure.Color).GetOrElse(Color.gray);
            this.sillImage.color = color;
        }

        /// <summary>
        /// 選択中のカバーを設定する
        /// </summary>
        private void SetSelectingCover(Option<int> selectingIndex) {
            // Example: after Select(3) the cover is shown with the text "3". After Unselect the
            // cover is hidden and the text is cleared.
            this.selectingCoverImage.enabled = selectingIndex.IsDefined;
            this.selectingCoverText.text = selectingIndex.Map(index => index.ToString()).GetOrElse(string.Empty);
        }

        private void SetDisabledCover(bool isEnabled) {
            // The cover is shown when the parameter was marked disabled through
            // SetEnabledFlag(false).
            this.disabledCoverImage.enabled = !isEnabled;
        }
    }

    /// <summary>
    /// サムネイルタイル構築パラメータ
    /// </summary>
    public abstract class ThumbnailTileParameter {

        /// <summary>
        /// 有効か
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// 選択済み
        /// </summary>
        private Option<int> selectingIndex = Option<int>.None();

        /// <summary>
        /// タイルデータ
        /// </summary>
        public abstract Option<TileData> TileData { get; }

        /// <summary>
        /// 設置されているかどうか
        /// </summary>
        public abstract Option<bool> IsPlaced { get; }

        /// <summary>
        /// 拡張されているかどうか
        /// </summary>
        public abstract Option<bool> IsUpgraded { get; }

        /// <summary>
        /// 売却中かどうか
        /// </summary>
        public abstract Option<bool> IsBeingSold { get; }

        /// <summary>
        /// ロック中かどうか
        /// </summary>
        public abstract Option<bool> IsLocked { get; }

        /// <summary>
        /// 生産種別付きかどうか
        /// </summary>
        public abstract bool WithProductionType { get; }

        /// <summary>
        /// Subclasses supply the tile data and status flags. The enabled state and the selection
        /// are kept here in the base class.
        /// </summary>
        protected ThumbnailTileParameter() {}

        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool IsEnabled {
            get {
                return this.isEnabled;
            }
        }

        /// <summary>
        /// 有効状態をセットする
        /// </summary>
        public ThumbnailTileParameter SetEnabledFlag(bool enabled) {
            // Returns the same instance so calls can chain, for example new
            // ThumbnailTileParameterByTileId(id, true).Select(1).SetEnabledFlag(false).
            this.isEnabled = enabled;
            return this;
        }

        /// <summary>
        /// 選択済みインデックス
        /// </summary>
        public Option<int> SelectingIndex {
            get {
                return this.selectingIndex;
            }
        }

        /// <summary>
        /// 指定されたインデックスで選択する
        /// </summary>
        public ThumbnailTileParameter Select(int index) {
            // Stores the index shown on the selecting cover. Calling this again replaces the
            // stored index.
            this.selectingIndex = Option<int>.Some(index);
            return this;
        }

        /// <summary>
        /// 選択を解除する
        /// </summary>
        public ThumbnailTileParameter Unselect() {
            this.selectingIndex = Option<int>.None();
            return this;
        }
    }

    /// <summary>
    /// 所有IDを指定したサムネイルタイル構築用パラメータ
    /// </summary>
    public class ThumbnailTileParameterByOwnedTileId : ThumbnailTileParameter {

        /// <summary>
        /// 指定された所有タイルID
        /// </summary>
        private long ownedTileId;

        /// <summary>
        /// タイルの設置状態
        /// </summary>
        private Option<bool> isPlacedOverride = Option<bool>.None();

        /// <summary>
        /// タイルの売却中状態
        /// </summary>
        private Option<bool> isBeingSoldverride = Option<bool>.None();

        /// <summary>
        /// Only the id is stored. The tile itself is looked up on every property read.
        /// </summary>
        public ThumbnailTileParameterByOwnedTileId(long ownedTileId) {
            this.ownedTileId = ownedTileId;
        }

        /// <summary>
        /// クライアントタイル
        /// </summary>
        public Option<ClientTile> ClientTile {
            get {
                // The repository is queried on every access, so the values reflect the repository
                // as it is at Build time.
                return OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(this.ownedTileId);
            }
        }

        /// <summary>
        /// タイルデータ
        /// </summary>
        public override Option<TileData> TileData {
            get {
                return this.ClientTile.FlatMap(clientTile => clientTile.TileData);
            }
        }

        /// <summary>
        /// 設置されているかどうか
        /// </summary>
        public override Option<bool> IsPlaced {
            get {
                // An override set by NonPlacedThumbnailTile takes precedence. Otherwise the tile's
                // IsDisplaying value is used, or an empty value when no client tile is found.
                return !this.isPlacedOverride.IsDefined ? this.ClientTile.Map(clientTile => clientTile.IsDisplaying) : this.isPlacedOverride;
            }
        }

        /// <summary>
        /// 売却中かどうか
        /// </summary>
        public override Option<bool> IsBeingSold {
            get {
                // The being-sold override set by SaleThumbnailTile or NonPlacedThumbnailTile takes
                // precedence over the tile's own IsBeingSold.
                return !this.isBeingSoldverride.IsDefined ? this.ClientTile.Map(clientTile => clientTile.IsBeingSold) : this.isBeingSoldverride;
            }
        }

        /// <summary>
        /// ロック中かどうか
        /// </summary>
        public override Option<bool> IsLocked {
            get {
                return this.ClientTile.Map(clientTile => clientTile.IsLocked);
            }
        }

        /// <summary>
        /// 生産種別付きかどうか
        /// </summary>
        public override bool WithProductionType {
            get {
                return true;
            }
        }

        /// <summary>
        /// 拡張されているかどうか
        /// </summary>
        public override Option<bool> IsUpgraded {
            get {
                // Always a defined value. It is true only when IslandVariables exists, an upgraded
                // owned tile id is stored, and that id equals this one; otherwise it is false.
                return Option<bool>.Some(
                    IslandVariables.Instance != null
                    && IslandVariables.Instance.UpgradedOwnedTileId.Value != null
                    && (long)IslandVariables.Instance.UpgradedOwnedTileId.Value == this.ownedTileId);
            }
        }

        /// <summary>
        /// 売却中サムネイルタイルを返す
        /// </summary>
        /// <value>The sale thumbnail tile.</value>
        public ThumbnailTileParameterByOwnedTileId SaleThumbnailTile {
            get {
                // This getter changes the instance it returns. From then on IsBeingSold reports
                // false, whatever the client tile says.
                this.isBeingSoldverride = Option<bool>.Some(false);
                return this;
            }
        }

        /// <summary>
        /// 設置してないサムネイルタイルを返す
        /// </summary>
        /// <value>The not placed thumbnail tile.</value>
        public ThumbnailTileParameterByOwnedTileId NonPlacedThumbnailTile {
            get {
                // Forces both placed and being-sold to false on this instance and returns it, so
                // both marks stay hidden even for a placed tile.
                this.isPlacedOverride = Option<bool>.Some(false);
                this.isBeingSoldverride = Option<bool>.Some(false);
                return this;
            }
        }
    }

    /// <summary>
    /// 基礎となるテーブルのタイルIDを指定したサムネイルタイル構築用パラメータ
    /// </summary>
    public class ThumbnailTileParameterByTileId : ThumbnailTileParameter {

        /// <summary>
        /// 指定されたタイルID
        /// </summary>
        private long tileId;

        /// <summary>
        /// 生産種別付きかどうか
        /// </summary>
        private bool withProductionType;

        public ThumbnailTileParameterByTileId(long tileId, bool withProductionType) {
            this.tileId = tileId;
            this.withProductionType = withProductionType;
        }

        /// <summary>
        /// タイルデータ
        /// </summary>
        public override Option<TileData> TileData {
            get {
                // Looked up in the master tile table on every read. No owned-tile state stands
                // behind this parameter.
                return BaseStorage<TileStorage, TileData>.Instance.GetDataById(this.tileId);
            }
        }

        /// <summary>
        /// 拡張されているかどうか
        /// </summary>
        public override Option<bool> IsUpgraded {
            get {
                // Master-table tiles have no owned status, so this getter and the flag getters
                // below report a defined false, which hides their marks.
                return Option<bool>.Some(false);
            }
        }

        /// <summary>
        /// 設置されているかどうか
        /// </summary>
        public override Option<bool> IsPlaced {
            get {
                return Option<bool>.Some(false);
            }
        }

        /// <summary>
        /// 売却中かどうか
        /// </summary>
        public override Option<bool> IsBeingSold {
            get {
                return Option<bool>.Some(false);
            }
        }

        /// <summary>
        /// ロック中かどうか
        /// </summary>
        public override Option<bool> IsLocked {
            get {
                return Option<bool>.Some(false);
            }
        }

        /// <summary>
        /// 生産種別付きかどうか
        /// </summary>
        public override bool WithProductionType {
            get {
                return this.withProductionType;
            }
        }
    }
}
