/*
 * Controls the floating production gauge shown above one owned tile. Init binds the gauge to a
 * tile ID, loads the treasure icon material asynchronously and picks the balloon material from the
 * ration-full flag. Start subscribes to the floater-height and ration-full events, parks the gauge
 * off screen and marks it Showing. Show, Hide, Pick and DoDestroy change State and set animator
 * booleans, and the collider is enabled only by Show. Height events move the gauge above the
 * tile's Transform, which is looked up lazily and then cached.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.SceneManagement;
using Elrezo;

namespace Belretec.Island
{
    public class TileStockpileBuilder : MonoBehaviour
    {
        /// <summary>
        /// Animatorで指定するフィールド名(Boolean型)
        /// </summary>
        private const string stateFieldName = "IsShowing";

        /// <summary>
        /// Animatorで指定するフィールド名(Boolean型)
        /// </summary>
        private const string loadedFieldName = "IsLoaded";

        /// <summary>
        /// Animatorで指定するフィールド名(Boolean型)
        /// </summary>
        private const string pickedFieldName = "IsPicked";

        /// <summary>
        /// Animatorで指定するフィールド名(State名)
        /// </summary>
        private const string pickedStateName = "Layer.Picked";

        /// <summary>
        /// ShowingStateに遷移する条件
        /// </summary>
        private const bool showToHideState = false;

        /// <summary>
        /// HideStateに遷移する条件
        /// </summary>
        private const bool hideToShowState = true;

        /// <summary>
        /// 作成ゲージのマテリアル
        /// </summary>
        [SerializeField]
        private Material normalBalloonMaterial = null;

        /// <summary>
        /// いっぱい設定のマテリアル
        /// </summary>
        [SerializeField]
        private Material fullBalloonMaterial = null;

        /// <summary>
        /// どの状態にするかを切り替えるAnimatorのコンポーネント
        /// </summary>
        [SerializeField]
        private Animator animator = null;

        /// <summary>
        /// ゲージ全体のオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject symbolObject = null;

        /// <summary>
        /// Colliderへの参照
        /// </summary>
        [SerializeField]
        private Collider collider3d = null;

        /// <summary>
        /// お宝アイコンのテクスチャ
        /// </summary>
        [SerializeField]
        private MeshRenderer treasureIconMeshRenderer = null;

        /// <summary>
        /// 作成ゲージ板のテクスチャ
        /// </summary>
        [SerializeField]
        private MeshRenderer balloonMeshRenderer = null;

        /// <summary>
        /// タイルを非表示にするための参照
        /// </summary>
        private Transform tileObjectTransform = null;

        /// <summary>
        /// 作成ゲージの状態
        /// </summary>
        public StockpileState State { get; private set; }

        /// <summary>
        /// タイルモデルのTransformです.
        /// IsHiddenがfalse ならば非 null が保障されます.
        /// </summary>
        public Transform TileObjectTransform
        {
            get
            {
                // After the first successful lookup the Transform is cached. A missing tile
                // returns null without caching, so a tile that is displayed later is found on a
                // later call.
                if (tileObjectTransform != null){
                    return tileObjectTransform;
                }
                var option = DisplayTileRepository.Instance.Get(this.OwnedTileId);
                if (option.IsEmpty){
                    return null;
                }
                var tile = option.Get();
                tileObjectTransform = tile.transform;
                return tileObjectTransform;
            }
        }

        /// <summary>
        /// 作成ゲージがアクティブであるか
        /// </summary>
        public bool IsActive {
            get {
                // The collider is the source of this flag: Show enables it, and Hide, Pick and
                // ShowingToDestroy disable it.
                return collider3d.enabled;
            }
        }

        /// <summary>
        /// 作成ゲージが隠されているか
        /// </summary>
        public bool IsHidden {
            get {
                // Reads the symbol object's own active flag rather than State, so the two can
                // differ.
                return !symbolObject.activeSelf;
            }
        }

        /// <summary>
        /// 作成ゲージの破壊.
        /// Animationを利用したゲージの遷移をそのまま実行するので, 遷移は保証されるが破壊までやや時間がかかる.
        /// </summary>
        public void DoDestroy()
        {
            // The destroy transition is triggered here only from Showing. From Picked the animator
            // is already heading to Picked, and from Hidden or Destroying nothing is set here. The
            // wait below then depends on the animator reaching Picked.
            if (this.State == StockpileState.Showing){
                ShowingToDestroy();
            }
            StartCoroutine(WaitPickedState());
        }

        /// <summary>
        /// Picked状態になるまで待ち, 自身を破壊する
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitPickedState()
        {
            // Polls every frame on layer 0 for the full state path Layer.Picked. The object is
            // destroyed only once that state is current.
            while (!animator.GetCurrentAnimatorStateInfo(0).IsName(pickedStateName))
                yield return null;
            Destroy(gameObject);
        }

        /// <summary>
        /// この作成ゲージが担うタイルのタイルID
        /// </summary>
        public long OwnedTileId { get; protected set; }

        /// <summary>
        /// このタイルがスタートバンドを生成できる場合true
        /// </summary>
        public bool CanProduceRation {
            get {
                return canProduceRation;
            }
        }
        private bool canProduceRation;

        /// <summary>
        /// 作成ゲージの初期化処理
        /// </summary>
        public void Init(long ownedTileId)
        {
            // The ID is stored before validation. If the client tile is missing, the gauge keeps
            // its ID but gets no icon, no ration flag and no balloon material.
            OwnedTileId = ownedTileId;

            var clientTileOption = ClientTileRepository.Instance.Get(OwnedTileId);
            if (clientTileOption.IsEmpty){
                Debug.LogError("cannot find owned tile info: " + OwnedTileId);
                return;
            }
            var clientTile = clientTileOption.Get();

            // The icon stays hidden until a material arrives. IsLoaded is set in the callback
            // whether or not a material was found, so the animator still moves on when the icon is
            // missing.
            treasureIconMeshRenderer.enabled = false;
            TileStockpileMaterialYard.Instance.Use(clientTile.TreasureIconImagePath, materialOption => {
                animator.SetBool(loadedFieldName, true);

                if (materialOption.IsEmpty){
                    return;
                }
                treasureIconMeshRenderer.material = materialOption.Get();
                treasureIconMeshRenderer.enabled = true;
            });

            // Only tiles whose treasure type equals FieldCastle can produce rations. A tile
            // without TileData counts as false.
            canProduceRation =
                clientTile.TileData
                .Map(tile => tile.treasureType == TreasureType.FieldCastle.CastValue<int>())
                .GetOrElse(false);

            // Applies the current ration-full flag now, so the balloon is correct before any
            // change event arrives.
            OnRationFullFlagChanged(StockpileDirector.Instance.IsRationFull);
        }

        private void Start()
        {
            AddEventHandlers();

            //最初は画面に表示しない位置に初期設定しておく
            transform.localPosition = IslandConstants.InvisiblePosition;

            //最初は表示状態にする
            State = StockpileState.Showing;
        }

        /// <summary>
        /// 表示状態にする
        /// </summary>
        public void Show()
        {
            State = StockpileState.Showing;
            animator.SetBool(stateFieldName, true);
            collider3d.enabled = true;
        }

        /// <summary>
        /// 非表示状態にする
        /// </summary>
        public void Hide()
        {
            State = StockpileState.Hidden;
            animator.SetBool(stateFieldName, false);
            collider3d.enabled = false;
        }

        /// <summary>
        /// お宝が収穫されたことを視覚的に伝えるアニメーション＆状態遷移
        /// </summary>
        public void Pick()
        {
            State = StockpileState.Picked;
            gameObject.AddComponent<PickSE>();
            animator.SetBool(pickedFieldName, true);
            collider3d.enabled = false;
        }

        private void ShowingToDestroy()
        {
            // Clears IsShowing and sets IsPicked together, so the animator heads for Picked
            // without the PickSE that Pick adds.
            State = StockpileState.Destroying;
            animator.SetBool(stateFieldName, false);
            animator.SetBool(pickedFieldName, true);
            collider3d.enabled = false;
        }

        /// <summary>
        /// ゲージ板を移動するイベントハンドラ
        /// </summary>
        /// <param name="value"></param>
        private void OnValueChanged(float value)
        {
            if (!IsHidden && TileObjectTransform != null){
                // The gauge sits 1 unit plus an eighth of the floater value above the tile. A
                // value of 2 places it 1.25 units up, and a value of 0 places it exactly 1 unit
                // up.
                transform.position = TileObjectTransform.position + Vector3.up * (1.0f + value * 0.125f);
            }
            else {
                transform.position = IslandConstants.InvisiblePosition;
            }
        }

        private void OnRationFullFlagChanged(bool isRationFull)
        {
            // The full balloon needs both a ration-producing tile and a full ration store.
            // Otherwise the normal material is put back, so the flag turning off restores the
            // normal look.
            if (canProduceRation && isRationFull){
                IsFullBalloon = true;
                balloonMeshRenderer.material = fullBalloonMaterial;
            }
            else{
                IsFullBalloon = false;
                balloonMeshRenderer.material = normalBalloonMaterial;
            }
        }



        /// <summary>
        /// いっぱいの状態か
        /// </summary>
        public bool IsFullBalloon { get; protected set; }

        private void OnDestroy()
        {
            RemoveEventHandlers();
        }

        private void AddEventHandlers()
        {
            IslandConstants.Instance.floaterHeightValue.ValueChanged += OnValueChanged;
            StockpileDirector.Instance.RationFullFlagChanged += OnRationFullFlagChanged;
        }

        private void RemoveEventHandlers()
        {
            // Each singleton is checked before unsubscribing, so destroying the gauge after those
            // singletons are gone does not throw.
            if (IslandConstants.Instance != null &&
                    IslandConstants.Instance.floaterHeightValue != null){
                IslandConstants.Instance.floaterHeightValue.ValueChanged -= OnValueChanged;
            }
            if (StockpileDirector.Instance != null){
                StockpileDirector.Instance.RationFullFlagChanged -= OnRationFullFlagChanged;
            }
        }
    }
}
