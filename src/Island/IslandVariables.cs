/*
 * Shared store of island interaction state, reached through its Instance. Tile ids for holding,
 * moving, selecting, editing and upgrading each sit in their own VariableWithChangingEvent. Picked
 * tile ids collect in a list that raises PickOwnedTileIdAdded for each new id, which
 * StockpileDirector uses to schedule a stockpile refresh. It also keeps the pointer's screen
 * position and the island owner's id, rate and flaunt cards.
 */
using Belretec.Common;
using Belretec.Network.API.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    public class IslandVariables : IslandSingletonMonoBehaviour<IslandVariables>
    {
        // Pickしたタイルを記録するEventHandler
        public delegate void PickOwnedTileIdAddedEventHandler(long ownedTileId);
        public event PickOwnedTileIdAddedEventHandler PickOwnedTileIdAdded;


        public DateTime beginPick;

        private VariableWithChangingEvent<long?> holdingOwnedTileId = new VariableWithChangingEvent<long?>();
        public VariableWithChangingEvent<long?> HoldingOwnedTileId => holdingOwnedTileId;

        private VariableWithChangingEvent<long?> movingOwnedTileId = new VariableWithChangingEvent<long?>();
        public VariableWithChangingEvent<long?> MovingOwnedTileId => movingOwnedTileId;

        private VariableWithChangingEvent<long?> selectingOwnedTileId = new VariableWithChangingEvent<long?>();
        public VariableWithChangingEvent<long?> SelectingOwnedTileId => selectingOwnedTileId;
        public HexagonalCoordinates MovintTileOriginalCoordinates { get; protected set; }              // 移動中のタイルの元の座標.
        public void SetMovintTileOriginalCoordinates(HexagonalCoordinates coordinates)
        {
            MovintTileOriginalCoordinates = coordinates;
        }

        private VariableWithChangingEvent<long?> editingOwnedTileId = new VariableWithChangingEvent<long?>();
        public VariableWithChangingEvent<long?> EditingOwnedTileId => editingOwnedTileId;

        // Pickしたタイルを記録するCollection
        private List<long> pickedOwnedTileIds = new List<long>();
        /// <summary>
        /// Exposes the live list, so changes made through it bypass the duplicate check and the
        /// event; GetPickedOwnedTileIdsClone gives a snapshot instead.
        /// </summary>
        public List<long> PickedOwnedTileIds => pickedOwnedTileIds;
        public void AddPickOwnedTileId(long ownedTileId)
        {
            // Duplicates are ignored: adding id 7 twice keeps one entry and raises the event only
            // the first time.
            var exists = pickedOwnedTileIds.Exists(id => id == ownedTileId);
            if (exists)
            {
                return;
            }

            pickedOwnedTileIds.Add(ownedTileId);
            if (PickOwnedTileIdAdded != null) PickOwnedTileIdAdded(ownedTileId);
        }
        public List<long> GetPickedOwnedTileIdsClone()
        {
            return new List<long>(pickedOwnedTileIds);
        }
        public void ClearPickOwnedTileIds()
        {
            // Raises no event, so listeners are not told that picks were cleared.
            pickedOwnedTileIds.Clear();
        }

        private VariableWithChangingEvent<long?> upgradedOwnedTileId = new VariableWithChangingEvent<long?>();
        public VariableWithChangingEvent<long?> UpgradedOwnedTileId => upgradedOwnedTileId;

        // 移動中/デッキ編集中のタイルに選択されており、
        // なおかつドラッグ中であるか
        public bool IsLiftingTileId(long ownedTileId)
        {
            // Only the LiftingHome and LiftingEditing states lift a tile; every other state returns
            // false even if an id is stored.
            switch (IslandSceneRoot.Instance.CurrentState)
            {
                case (int)IslandState.LiftingHome:
                    // A null stored id never equals a tile id, so no tile counts as lifting until
                    // an id is set.
                    return (MovingOwnedTileId.Value == ownedTileId);
                case (int)IslandState.LiftingEditing:
                    return (EditingOwnedTileId.Value == ownedTileId);
                default:
                    return false;
            }
        }

        // ポインタの座標
        public Vector2 PointerPosition { get; protected set; }
        /// <summary>
        /// Recomputed on every read from the last stored screen position through CameraDirector, so
        /// no plate position is cached.
        /// </summary>
        public Vector3 PointerPositionOnPlate => CameraDirector.Instance.ScreenToCoordinateOnPlate(PointerPosition, 0f);
        public void SetPointerPosition(PointerEventData eventData)
        {
            PointerPosition = eventData.position;
        }

        // オーナー
        public long? OwnerUserId { get; protected set; }                               // オーナーID.
        public void SetOwnerUserId(long userId)
        {
            OwnerUserId = userId;
        }

        public int? OwnerUserRate { get; protected set; }
        public void SetOwnerUserRate(int rate)
        {
            OwnerUserRate = rate;
        }

        private List<FlauntCardInfo> ownerUserFlauntCards = new List<FlauntCardInfo>();
        /// <summary>
        /// Builds a new id list on each read from the stored cards.
        /// </summary>
        public List<long> OwnerUserFlauntCardIds => ownerUserFlauntCards.Select(flaunt => flaunt.cardId).ToList();
        public void SetOwnerUserFlauntCards(List<FlauntCardInfo> flauntCards)
        {
            // Stores the given list itself rather than a copy, so later changes by the caller show
            // through; a null list would make OwnerUserFlauntCardIds throw.
            ownerUserFlauntCards = flauntCards;
        }
    }
}
