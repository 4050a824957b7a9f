/*
 * Shows markers on the cells where things can be placed in edit mode, and creates them lazily. The
 * placable area is queued once, and one marker is instantiated per update from that queue. When
 * the markers must become visible, all markers still in the queue are created at once. An
 * island-scene state change sets a dirty flag, and the next update then shows or hides every
 * marker based on the current state. Because islandRadius is pinned to PlacableRadius, the queue
 * is built only on the first check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI;
using System;

namespace Belretec.Island {
    // 編集モードで、配置できるマス目を提示する
    public class PlacableMarkerDirector : IslandDirector<PlacableMarkerDirector> {
        private const int PlacableRadius = 4;

        [SerializeField] private OpenCloseAnimatorOwner PlacableMarkerPrefab;

        /// <summary>
        /// Null until the first check; once it equals PlacableRadius, CheckPlacableMarkers returns
        /// early and the markers are not rebuilt.
        /// </summary>
        private int? islandRadius;

        // true のときは、何かしら状態が変化したので、位置やアクティブでないマス目等は再計算する
        // false のときはそのままにして計算を省略してリソースを節約できる
        bool needUpdate = true;

        Queue<HexagonalCoordinates> instantiatingPlacableMarkers = new Queue<HexagonalCoordinates>();
        List<OpenCloseAnimatorOwner> placableMarkers = new List<OpenCloseAnimatorOwner>();

        protected override IEnumerator DoLateStart() {
            CheckPlacableMarkers();
            yield return null;
        }

        // 島の半径で、配置可能なマス目を調べる
        private void CheckPlacableMarkers() {
            if(this.islandRadius != null && this.islandRadius.Value == PlacableRadius) { return; }

            this.islandRadius = PlacableRadius;
            // Destroys existing markers before refilling the queue, so a rebuild does not create
            // duplicates.
            RemovePlacableMarkers();
            CreateInstantiatingPlacableMarkerQueue();
        }

        private void RemovePlacableMarkers() {
            placableMarkers.ForEach(builder => UnityEngine.Object.Destroy(builder.gameObject));
            placableMarkers.Clear();
        }

        private void CreateInstantiatingPlacableMarkerQueue() {
            var placableArea = IslandUtility.PlacableArea;

            // A fresh queue drops any coordinates still waiting from an earlier build.
            instantiatingPlacableMarkers = new Queue<HexagonalCoordinates>();
            foreach(var item in placableArea) {
                instantiatingPlacableMarkers.Enqueue(item);
            }
        }

        protected override void DoUpdateWhenStarted() {
            CheckPlacableMarkers();

            // Creates at most one marker per update here, which spreads the cost of the whole area
            // over several frames.
            if(instantiatingPlacableMarkers.Count > 0) {
                DequeueInstantiatingPlacableMarker();
            }

            // Visibility is recomputed only after a state change; needUpdate starts as true, so
            // the first update runs Check once.
            if(!needUpdate) { return; }

            needUpdate = false;

            Check();
        }

        private void DequeueInstantiatingPlacableMarker() {
            var coords = instantiatingPlacableMarkers.Dequeue();
            var builder = UnityEngine.Object.Instantiate(PlacableMarkerPrefab);
            builder.transform.position = coords.WorldPosition;
            builder.transform.SetParent(transform);
            placableMarkers.Add(builder);
        }

        private void Check() {
            if(IsVisible()) {
                CheckPlacableMarkers();
                // Empties the queue so that every pending marker exists before Show is called on
                // the list.
                while(instantiatingPlacableMarkers.Count > 0) {
                    DequeueInstantiatingPlacableMarker();
                }

                placableMarkers.ForEach(marker => marker.Show());
            } else {
                placableMarkers.ForEach(marker => marker.Hide());
            }
        }

        protected override void DoOnDestroy() {
        }

        protected override void AddEventHandlers() {
            IslandSceneRoot.Instance.StateChanging += OnStateChanging;
        }

        protected override void RemoveEventHandlers() {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging -= OnStateChanging;
            }
        }

        /// <summary>
        /// Ignores both states and only marks the markers for recomputation on the next update.
        /// </summary>
        private void OnStateChanging(int currentState, int newState) { needUpdate = true; }

        private bool IsVisible() {
            return IslandStateFunctions.ShouldEnablePlacableMarker();
        }
    }
}
