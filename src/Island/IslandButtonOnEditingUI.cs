/*
 * Island button whose enabled or disabled state follows the island state and the client tiles. It
 * sets its state once at Start and then listens for island state changes and tile changes. Each
 * change only raises a flag. LateUpdate applies at most one refresh per frame, and only while the
 * island scene exists and ShouldUpdateIslandButtonOnEditingState allows it. Subclasses give the
 * condition through IsEnabled.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Island
{
    public abstract class IslandButtonOnEditingUI : IslandButton
    {
        bool needUpdate = false;

        protected abstract bool IsEnabled();

        protected override void Start()
        {
            base.Start();
            AddHandlers();
            UpdateState();
        }

        /// <summary>
        /// Handlers are removed before the base teardown, so the singletons keep no reference to a
        /// destroyed button.
        /// </summary>
        protected override void OnDestroy()
        {
            RemoveHandlers();
            base.OnDestroy();
        }

        void AddHandlers()
        {
            // Either source may be absent when Start runs; a missing one is skipped and is not
            // subscribed later.
            if (IslandSceneRoot.Instance != null)
            {
                IslandSceneRoot.Instance.StateChanging += OnStateChanging;
            }
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            if (OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged += OnClientTilesChanged;
            }
        }

        void RemoveHandlers()
        {
            if (IslandSceneRoot.Instance != null)
            {
                IslandSceneRoot.Instance.StateChanging -= OnStateChanging;
            }
            if (OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        void OnStateChanging(int currentState, int newState)
        {
            needUpdate = true;
        }

        void OnClientTilesChanged(System.Collections.Generic.HashSet<long> changedClientTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            needUpdate = true;
        }

        void LateUpdate()
        {
            if (!IsUpdatableState())
            {
                return;
            }

            // The flag stays set while updates are not allowed, so a change made in that time is
            // applied once updates are allowed again.
            if (!needUpdate)
            {
                return;
            }

            needUpdate = false;
            UpdateState();
        }

        void UpdateState()
        {
            if (IsEnabled())
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        bool IsUpdatableState()
        {
            if (IslandSceneRoot.Instance == null)
            {
                return false;
            }

            return IslandStateFunctions.ShouldUpdateIslandButtonOnEditingState();
        }
    }
}
