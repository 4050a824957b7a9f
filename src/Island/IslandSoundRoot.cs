/*
 * Central sound and talk-data holder for the island scene, reached through its Instance. Sound
 * components such as IslandSE route playback through PlaySELoadASync, which drops each request
 * while IslandUtility refuses playback. LateStart prepares the landing sound ahead of use, and
 * PrepareTalkSearchResult keeps one talk search result for later reads. On Start it subscribes to
 * client tile changes and logs each one, and it unsubscribes on destroy.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Constants;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island
{
    public class IslandSoundRoot : IslandSingletonMonoBehaviour<IslandSoundRoot>
    {
        public TalkSearchResult TalkSearchResult { get; protected set; }

        /// <summary>
        /// Coroutine that prepares each listed sound, then yields one frame; adding entries to the
        /// list preloads more sounds.
        /// </summary>
        public IEnumerator LateStart()
        {
            var seFileNames = new List<ISoundPlayable>()
            {
                IslandConstants.LandingSE,
            };

            seFileNames.ForEach(se => se.Prepare());

            yield return null;
        }

        public void PrepareTalkSearchResult(List<long> cardIds)
        {
            // Replaces any earlier result, which callers then read through TalkSearchResult.
            TalkSearchResult = TalkStorage.Search(cardIds, TalkConst.IslandSituations);
        }

        public void PlaySELoadASync(ISoundPlayable sound, float blockTimeSeconds = 0.1f)
        {
            // 頻繁にSEを鳴らさないように防ぐ.
            if (IslandUtility.CanPlaySound() == false)
            {
                return;
            }

            sound.Play();
        }

        public void PlayBGM()
        {
            IslandConstants.NormalBGM.Play();
        }

        // ---------- Event ---------- //
        //--------- start ----------//
        void Start()
        {
            AddEventHandlers();
        }
        //---------- end ----------//

        //--------- start ----------//
        protected override void OnDestroy()
        {
            RemoveEventHandlers();
            base.OnDestroy();
        }
        //---------- end ----------//

        //--------- start ----------//
        private void AddEventHandlers()
        {
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }
        //---------- end ----------//

        //--------- start ----------//
        private void RemoveEventHandlers()
        {
            // The repository singleton may already be gone when this object is destroyed, so the
            // null check avoids unsubscribing from a missing instance.
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }
        //---------- end ----------//

        //--------- start ----------//
        private void OnClientTilesChanged(HashSet<long> changedClientTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
        }
        //---------- end ----------//
    }
}
