/*
 * Keeps one scene object in step with the client-side data of a single owned tile. Its first
 * LateUpdate runs Init, which sets up the auto mover and a ConnectingTileBuilder and records the
 * neighbor state. Each later LateUpdate runs Check, which steers toward the tile's ideal position,
 * restarts building when the neighbors change, and reapplies the render layer. Init uses whatever
 * OwnedTileId holds at that moment, so SetOwnedTileId has to run before the first LateUpdate. The
 * connection effects are started once the builder reports IsInstantiated, and after that they are
 * pruned every frame. DisplayTileRepository reaches Check and Exit only through
 * IDisplayTileUpdateAccessor.
 */
using System;
using UnityEngine;
using Belretec.Common;
using Belretec.Network;
using Elrezo;

namespace Belretec.Island
{
    /// <summary>
    /// DisplayTile
    /// </summary>
    public class DisplayTile : MonoBehaviour, IDisplayTileUpdateAccessor
    {
        #region SerializeField

        /// <summary>
        /// 自動移動MonoBehaviour
        /// </summary>
        [SerializeField]
        private AutoMoverWorld autoMover = null;

        /// <summary>
        /// つなげたときのエフェクトの表示を制御するスクリプト
        /// </summary>
        [SerializeField]
        private DisplayTileConnectingEffects connectingEffects = null;

        #endregion

        #region プロパティ

        /// <summary>
        /// 所有タイルID
        /// </summary>
        public long OwnedTileId { get; protected set; }

        #endregion

        #region プロパティ

        /// <summary>
        /// タイルが生成中かどうか
        /// </summary>
        /// <value>true:生成中 / false:生成済</value>
        public bool IsBuilding {
            get {
                // Reports true until Init has created tileBuilder on the first LateUpdate, so a
                // tile that has not yet been initialized counts as still building.
                return tileBuilder != null ? tileBuilder.IsBuilding : true;
            }
        }

        #endregion

        #region メンバ変数

        /// <summary>
        /// タイルを生成するスクリプト
        /// </summary>
        private ConnectingTileBuilder tileBuilder = null;

        /// <summary>
        /// 隣接状態
        /// </summary>
        private Vicinity vicinity;

        /// <summary>
        /// 初期化済かどうか
        /// </summary>
        private bool isInited = false;

        /// <summary>
        /// つなげたときのエフェクトスクリプトを初期化したかどうか
        /// </summary>
        private bool isConnectingEffectInited = false;

        /// <summary>
        /// 状態変更チェックが必要かどうか
        /// </summary>
        private bool needCheck = false;

        #endregion

        #region IDisplayTileUpdateAccessor

        /// <summary>
        /// Explicit interface implementation, so DisplayTileRepository can call it only through an
        /// IDisplayTileUpdateAccessor reference. It only sets a flag and does no work itself.
        /// </summary>
        void IDisplayTileUpdateAccessor.Check()
        {
            needCheck = true;
        }

        void IDisplayTileUpdateAccessor.Exit()
        {
            // Runs before Destroy so the effect is spawned at this tile's current position, using
            // the repository state as it is now.
            CheckVanishingEffect(this);
            Destroy(gameObject);
        }

        #endregion



        #region UnityEvent

        private void LateUpdate()
        {
            // 状態変更のチェックは各フレームで1回だけでよい
            needCheck = false;

            // The first LateUpdate builds everything through Init and every later one runs Check.
            // Check therefore never runs before tileBuilder and vicinity exist.
            if (!isInited) {
                isInited = true;
                Init(OwnedTileId);
            } else {
                Check(OwnedTileId);
            }


            // Effects are initialized only after the builder reports IsInstantiated, which can be
            // frames after Init; until then connectingEffects is left untouched. After
            // initialization, CheckUselessEffects runs every frame and ignores calls made while
            // the tile is building.
            if (isConnectingEffectInited) {
                connectingEffects.CheckUselessEffects(tileBuilder.IsBuilding, vicinity);
            } else if (tileBuilder.IsInstantiated) {
                connectingEffects.InitVicnity(vicinity);
                isConnectingEffectInited = true;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="ownedTileId">Owned tile identifier.</param>
        private void Init(long ownedTileId)
        {
            // The order matters here: the builder must exist before StartBuilding, and the
            // vicinity captured here is the baseline that later Check calls compare against.
            InitAutoMover();
            AddTileBuilder(ownedTileId);

            vicinity = new Vicinity(ownedTileId);
            tileBuilder.StartBuilding(vicinity);

            DisplayTileLayerChecker.CheckLayer(this);
        }

        /// <summary>
        /// 状態を更新する
        /// </summary>
        /// <param name="ownedTileId">Owned tile identifier.</param>
        private void Check(long ownedTileId)
        {
            // 必ず移動がチェックされないといけないので、状態変更フラグのチェックより常に実行する
            autoMover.SetDestination(ComputeIdealPosition(ownedTileId));

            // A fresh Vicinity is built every frame and compared with Equals. Only a difference
            // restarts building, so an unchanged neighborhood costs no rebuild.
            Vicinity newVicinity = new Vicinity(ownedTileId);
            if (!vicinity.Equals(newVicinity)) {
                // 隣接状態の変化時は再度テクスチャ生成を依頼
                tileBuilder.StartBuilding(newVicinity);

                if (isConnectingEffectInited) {
                    // UpdateVicinity needs both the old and the new state, which is why vicinity
                    // is overwritten only after this block.
                    connectingEffects.UpdateVicinity(vicinity, newVicinity);
                }
            }

            vicinity = newVicinity;

            // The layer is reapplied every frame because the tile can switch between Lifting and
            // Placing. SetLayer touches the objects only when the layer actually differs.
            DisplayTileLayerChecker.CheckLayer(this);
        }

        /// <summary>
        /// 設置位置を計算する
        /// </summary>
        /// <returns>設置位置</returns>
        /// <param name="ownedTileId">Owned tile identifier.</param>
        private Vector3 ComputeIdealPosition(long ownedTileId)
        {
            // If the tile is missing from the repository, or its coordinates are null, the result
            // falls back to the world origin instead of failing.
            Option<ClientTile> tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            if (tileOption.IsEmpty) {
                return Vector3.zero;
            }

            ClientTile clientTile = tileOption.Get();

            HexagonalCoordinates? position = clientTile.Coordinates;
            if (position == null) {
                Debug.LogWarning("undefined coordinates: " + ownedTileId);
                return Vector3.zero;
            }

            // Placing uses the hex cell's world position: coordinates (2,0) give (2,0,0) and (1,1)
            // give about (1,0,1.732). Lifting follows the pointer on the plate, raised by
            // LiftingHeight along y. Lifting still needs non-null coordinates because of the check
            // above.
            switch (clientTile.Layer) {
            case ClientTileLayer.Placing:
                return clientTile.Coordinates.Value.WorldPosition;
            case ClientTileLayer.Lifting:
                return OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.PointerPositionOnPlate + IslandConstants.LiftingHeight * Vector3.up;
            }

            // Any other layer value throws, and the exception leaves through Check or
            // SetOwnedTileId.
            throw new InvalidOperationException("undefined client tile layer");
        }

        /// <summary>
        /// タイルが削除される場合、消滅演出を再生
        /// </summary>
        /// <param name="displayTile">Display tile.</param>
        private void CheckVanishingEffect(DisplayTile displayTile)
        {
            // An effect plays only when the tile is still in ClientTileRepository but IsDisplaying
            // is false. A tile that is already gone, or is still displayed, vanishes silently.
            Option<ClientTile> tileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(displayTile.OwnedTileId);
            if (tileOption.IsEmpty) {
                return;
            }
            ClientTile clientTile = tileOption.Get();

            if (clientTile.IsDisplaying) {
                return;
            }

            GenerateVanishingEffect(displayTile);
        }

        /// <summary>
        /// 消失エフェクトを生成する
        /// </summary>
        /// <param name="displayTile">Display tile.</param>
        private void GenerateVanishingEffect(DisplayTile displayTile)
        {
            // A missing prefab or a failed instantiation is logged and the effect is skipped. The
            // effect is created without a parent, so it outlives this object's Destroy.
            GameObject prefab = SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).tileVanishingEffect;
            if (prefab == null) {
                Debug.LogError("fail to load tile vanishing effect");
                return;
            }

            GameObject effect = Instantiate<GameObject>(prefab);
            if (effect == null) {
                Debug.LogError("cannot instantiate tile vanishing effect");
                return;
            }

            effect.transform.position = displayTile.transform.position;
        }

        /// <summary>
        /// 所有タイルIDを設定する
        /// </summary>
        /// <param name="ownedTileId">Owned tile identifier.</param>
        public void SetOwnedTileId(long ownedTileId)
        {
            // If the tile is not yet in ClientTileRepository, the object is placed at
            // Vector3.zero.
            OwnedTileId = ownedTileId;
            // componentの初期化用のUpdateが走るまで待たず、
            // 最初に呼ばれた時点でワールド座標を設定しておく
            gameObject.transform.position = ComputeIdealPosition(ownedTileId);
        }

        #endregion

        #region MonoBehaviourイベント

        /// <summary>
        /// Start
        /// </summary>
        void Start()
        {
            // Paired with the removal in OnDestroy, so the camera event stops calling into this
            // component once it is destroyed.
            AddEventHandlers();
        }

        /// <summary>
        /// Destroy
        /// </summary>
        void OnDestroy()
        {
            RemoveEventHandlers();
        }

        #endregion

        #region 初期化

        /// <summary>
        /// 自動移動コンポーネント初期化
        /// </summary>
        private void InitAutoMover()
        {
            // The serialized reference is used first, then a GetComponent lookup. If neither finds
            // an AutoMoverWorld, its Init is skipped.
            if (autoMover == null) {
                autoMover = GetComponent<AutoMoverWorld>();
            }
            if (autoMover != null) {
                // The second argument is 0.0625 squared, which is 0.00390625.
                autoMover.Init(0.125f, 0.0625f * 0.0625f);
            }
        }

        /// <summary>
        /// 地形生成コンポーネント追加
        /// </summary>
        /// <param name="ownedTileId">Owned tile identifier.</param>
        private void AddTileBuilder(long ownedTileId)
        {
            // AddComponent attaches a new builder on every call. Init reaches this only once per
            // object because isInited is set first.
            tileBuilder = gameObject.AddComponent<ConnectingTileBuilder>();
            tileBuilder.Init(ownedTileId);
        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// イベントハンドラ登録
        /// </summary>
        private void AddEventHandlers()
        {
            OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.CameraPositionChanged += OnCameraPositionChanged;
        }

        /// <summary>
        /// イベントハンドラ登録解除
        /// </summary>
        private void RemoveEventHandlers()
        {
            // インスタンスがDestroyされたあとの遅いタイミングで呼ばれるため、単純なnullチェック
            if (OneSceneSingletonMonoBehaviour<CameraDirector>.Instance != null) {
                OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.CameraPositionChanged -= OnCameraPositionChanged;
            }
        }

        /// <summary>
        /// カメラ位置更新ハンドラ
        /// </summary>
        private void OnCameraPositionChanged(Vector3 position, Vector3 delta)
        {
            // 自動移動の場合でも、カメラのスクロールについていくために即時移動
            if (OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.IsLiftingTileId(OwnedTileId)) {
                // Only the lifted tile moves, and it moves by the camera delta at once. For
                // example, a camera shift of (1,0,0) moves it one unit along x in the same frame
                // instead of waiting for the auto mover.
                transform.position += delta;
            }
        }

        #endregion
    }
}
