/*
 * Keeps an undo history of tile layouts while the island is being edited. Entering an editing
 * state captures the current tiles as the base record. Each later ClientTilesChanged notification
 * takes a fresh snapshot, which UpdateRecordStack pushes, folds into the top entry, or drops.
 * PopChangeRecord returns the layout to go back to and makes the next change notification be
 * ignored, and CanUndo tells whether such a layout exists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Island
{
    public class ChangeHistory : IslandSingletonMonoBehaviour<ChangeHistory>
    {
        private bool isInited = false;
        /// <summary>
        /// Set by PopChangeRecord so that exactly one following ClientTilesChanged notification is
        /// consumed without touching the stack.
        /// </summary>
        private bool popedRecordStack = false;
        /// <summary>
        /// The bottom entry is always the base record captured by Initialize, and each entry above
        /// differs from the one below it in at least one tile.
        /// </summary>
        Stack<ChangeRecord> recordStack = new Stack<ChangeRecord>();
        public ChangeRecord FirstRecord { get; protected set; }

        void Start()
        {
            AddEventHandlers();
        }

        protected override void OnDestroy()
        {
            RemoveEventHandlers();
            base.OnDestroy();
        }

        void AddEventHandlers()
        {
            IslandSceneRoot.Instance.StateChanging += OnStateChanging;
            Debug.LogWarning("### Add OnClientTilesChanged - " + this.GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }
        void RemoveEventHandlers()
        {
            if (IslandSceneRoot.Instance != null)
            {
                IslandSceneRoot.Instance.StateChanging -= OnStateChanging;
            }
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        void OnStateChanging(int currentState, int newState)
        {
            if (NeedInit(currentState, newState))
            {
                Initialize();
            }
        }

        /// <summary>
        /// True only for a transition from a non-editing state into an editing one, so moving
        /// between editing states keeps the history.
        /// </summary>
        bool NeedInit(int currentState, int newState)
        {
            if (!IsEditingState(currentState) && IsEditingState(newState))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        bool IsEditingState(int state)
        {
            return IslandStateFunctions.IsEditingState(state);
        }

        void Initialize()
        {
            isInited = true;
            recordStack.Clear();
            var changeRecord = ChangeRecord.GetChangeRecordFromClientTiles();
            recordStack.Push(changeRecord);
            FirstRecord = changeRecord;
        }

        void OnClientTilesChanged(HashSet<long> changedClientTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + this.GetType().Name);
            if (popedRecordStack)
            {
                popedRecordStack = false;
                return;
            }
            UpdateRecordStack();
        }

        void UpdateRecordStack()
        {
            if (!isInited)
            {
                return;
            }

            // Snapshots taken while any tile is in the lifting layer are ignored, so only settled
            // layouts enter the history.
            var latestRecord = ChangeRecord.GetChangeRecordFromClientTiles();
            if (latestRecord.HasLiftingTile())
            {
                return;
            }

            var differenceFromPreviousRecord = latestRecord.GetDifference(recordStack.Peek());
            if (differenceFromPreviousRecord.DifferenceCount == 0)
            {
                return;
            }

            if (recordStack.Count <= 1)
            {
                recordStack.Push(latestRecord);
                return;
            }

            if (differenceFromPreviousRecord.DifferenceCount >= 2)
            {
                recordStack.Push(latestRecord);
                return;
            }

            // A single-tile change is merged with the top entry when that entry changed the same
            // tile. Example: with [base, A moved], moving A again replaces the top entry, and
            // moving A back to its base position leaves [base]. Changing another tile restores the
            // popped entry and pushes the new one.
            var tempRecord = recordStack.Pop();
            var tempDifferenceFromPreviousRecord = tempRecord.GetDifference(recordStack.Peek());

            if (tempDifferenceFromPreviousRecord.Differs.First() == differenceFromPreviousRecord.Differs.First())
            {
                if (!latestRecord.Equals(recordStack.Peek()))
                {
                    recordStack.Push(latestRecord);
                }
            }
            else
            {
                recordStack.Push(tempRecord);
                recordStack.Push(latestRecord);
            }
        }

        public Elrezo.Option<ChangeRecord> PopChangeRecord()
        {
            popedRecordStack = true;
            var latestRecord = ChangeRecord.GetChangeRecordFromClientTiles();
            // If the live tiles match the top entry, that entry is the present layout, so it is
            // discarded and the one below is returned. If they differ, the top entry itself is
            // returned without popping. The base record is never popped, and the skip flag is set
            // even when None is returned.
            if (latestRecord.Equals(recordStack.Peek()))
            {
                if (recordStack.Count == 1)
                {
                    return new Elrezo.None<ChangeRecord>();
                }
                recordStack.Pop();
            }
            return new Elrezo.Some<ChangeRecord>(recordStack.Peek());
        }

        /// <summary>
        /// Two or more entries always leave something to go back to, and an empty stack means
        /// Initialize has not run. With only the base record, undo is possible when the live layout
        /// has drifted from it and no tile is lifted.
        /// </summary>
        public bool CanUndo()
        {
            if (recordStack.Count >= 2)
            {
                return true;
            }
            else if (recordStack.Count == 0)
            {
                return false;
            }

            var latestRecord = ChangeRecord.GetChangeRecordFromClientTiles();
            if (latestRecord.HasLiftingTile())
            {
                return false;
            }

            if (!latestRecord.Equals(recordStack.Peek()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
