/*
 * Base class for effects that attach to one owned tile on the island. A needUpdate flag is raised
 * on start, on island state changes and by subclasses when their watched tile id changes. On the
 * next LateUpdate, the builder checks the state, the tile id and whether the tile's castle flag
 * matches forCastle. It then either hides the effect or follows the tile's display object, plays
 * the subclass sounds and shows it. Hiding or a successful show clears the flag. If the display
 * tile is missing, the flag stays set and the check repeats the next frame.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
    public abstract class EffectBuilder : MonoBehaviour
    {
        [SerializeField]
        private GameObject effectObject;
        [SerializeField]
        private FollowingTransform followingTransform;
        /// <summary>
        /// Chooses whether this effect is meant for castle tiles or for non-castle tiles.
        /// </summary>
        [SerializeField]
        private bool forCastle;

        private bool needUpdate;

        private void Start()
        {
            if (followingTransform == null)
            {
                // Falls back to a FollowingTransform on the same object when none is assigned.
                followingTransform = GetComponent<FollowingTransform>();
            }

            needUpdate = true;
            IslandSceneRoot.Instance.StateChanging += OnStateChanging;
            AddHandler();
        }

        private void OnDestroy()
        {
            // The island root may already be gone during teardown, hence the null check.
            if (IslandSceneRoot.Instance != null)
            {
                IslandSceneRoot.Instance.StateChanging -= OnStateChanging;
            }

            RemoveHandler();
        }

        protected abstract void AddHandler();
        protected abstract void RemoveHandler();

        protected abstract bool IsEnabledState { get; }
        protected abstract long? OwnedTileId { get; }

        private void LateUpdate()
        {
            if (needUpdate == false)
            {
                return;
            }

            if (IsEnabledState == false)
            {
                Hide();
                return;
            }

            var ownedTileIdOpt = OwnedTileId;
            if (ownedTileIdOpt == null)
            {
                Hide();
                return;
            }

            var ownedTileId = OwnedTileId.Value;

            var tileOpt = ClientTileRepository.Instance.Get(ownedTileId);

            if (tileOpt.IsEmpty)
            {
                Hide();
                Debug.Log("cannot find client tile: " + ownedTileId);
                return;
            }

            var tile = tileOpt.Get();
            if (tile.IsCastle != forCastle)
            {
                Hide();
                return;
            }

            // The display object is looked up by the client tile's core id, not by the watched id.
            Show(tile.CoreOwnedTileId);
        }

        private void Hide()
        {
            effectObject.SetActive(false);
            needUpdate = false;
        }

        private void Show(long ownedTileId)
        {
            var displayTileOpt = DisplayTileRepository.Instance.Get(ownedTileId);

            if (displayTileOpt.IsEmpty)
            {
                effectObject.SetActive(false);
                return;
            }

            var item = displayTileOpt.Get();

            followingTransform.SetFollowedTransform(item.transform);
            ShowAdditionally();

            foreach (var se in SEs)
            {
                IslandSoundRoot.Instance.PlaySELoadASync(se, 0.1f);
            }

            effectObject.SetActive(true);
            needUpdate = false;
        }

        protected virtual void ShowAdditionally()
        {
        }

        /// <summary>
        /// Default: no sounds.
        /// </summary>
        protected virtual ISoundPlayable[] SEs => new ISoundPlayable[0];

        private void OnStateChanging(int currentState, int newState)
        {
            needUpdate = true;
        }

        /// <summary>
        /// Subclasses register this on their tile-id Changing event. The new id is ignored here and
        /// is read again in LateUpdate.
        /// </summary>
        protected void OnOwnedTileIdChanging(long? newId)
        {
            needUpdate = true;
        }
    }
}
