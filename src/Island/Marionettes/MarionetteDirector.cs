/*
 * Loads and holds the marionettes of the current island, forwards taps on them as an event, and
 * answers questions other code asks about them. DoLateStart prepares marionette assets while
 * refreshing the tile and flaunt-card caches. It then builds one marionette per flaunt card id of
 * the current island child, and LateUpdate drives each of them every frame. The same list backs
 * IsLoaded, the route check in CheckNearMiss, and the Marionettes property read by landing-spot
 * code. Two time stamps rate-limit entering and instantiating marionettes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteDirector : IslandDirector<MarionetteDirector>
    {
        /// <summary>
        /// Exposes the live list, which DoLateStart replaces as a whole.
        /// </summary>
        public IEnumerable<Marionette> Marionettes
        {
            get { return marionettes; }
        }

        public delegate void MarionetteTappedEventHandler(long marionetteOwnedCardId);

        public event MarionetteTappedEventHandler MarionetteTapped;

        /// <summary>
        /// Full width of the corridor checked ahead of a moving marionette; half of it is allowed
        /// on each side of the route.
        /// </summary>
        private const float CaptainWidth = 0.75f; // capsule width
        private const float AdditionalFrontDistance = 0.5f; // adjust
        /// <summary>
        /// This and the next interval are seconds of Time.time that must pass between two
        /// successful calls of CanEnterMarionette and CanInstantiateMarionette.
        /// </summary>
        private const float EnterMarionetteInterval = 0.25f; // prevent for multiple enter
        private const float InstantiateMarionetteInterval = 1.0f; // for quick condition change

        /// <summary>
        /// Starts empty so LateUpdate and IsLoaded work before loading finishes.
        /// </summary>
        private List<Marionette> marionettes = new List<Marionette>();
        private float lastTimeEnterMarionette = 0;
        private float lastTimeInstantiateMarionette = 0;

        public void TapMarionette(long marionetteId)
        {
            // The event is null when nothing has subscribed, so it is raised only when there is a
            // subscriber.
            if (MarionetteTapped != null)
            {
                MarionetteTapped(marionetteId);
            }
        }

        protected override IEnumerator DoLateStart()
        {
            var ccr = CoroutineRunner.Instance;

            // Initializing
            yield return ccr.SafeStartCoroutinesParallel(
                new List<IEnumerator>()
                {
                    OneSceneSingletonMonoBehaviour<MarionetteAssets>.Instance.Prepare(),
                    NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                        BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance.UpdateCacheRequest(),
                        BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.UpdateCacheRequest()
                    ),
                },
                null);

            var cardIds = IslandSceneRoot.Instance.CurrentChild.GetFlauntCardIds();
            // Each marionette gets its card id and its position in the id sequence.
            marionettes = cardIds
                .Select((cardId, index) => Marionette.LoadMarionette(cardId, index))
                .ToList();

            OneSceneSingletonMonoBehaviour<IslandSoundRoot>.Instance.PrepareTalkSearchResult(cardIds);

            yield return null;
        }

        protected override void AddEventHandlers()
        {
            // do nothing
        }

        protected override void RemoveEventHandlers()
        {
            // do nothing
        }

        protected override void DoUpdateWhenStarted()
        {
            // do nothing
        }

        protected override void DoOnDestroy()
        {
            // do nothing
        }

        /// <summary>
        /// Runs after every Update of the frame and forwards the tick to each marionette.
        /// </summary>
        void LateUpdate()
        {
            marionettes.ForEach(m => m.LateUpdateMarionette());
        }

        public bool IsLoaded
        {
            get
            {
                // False while the list is empty: before loading, and also for an island without
                // flaunt cards.
                return !marionettes.Empty() && marionettes.All(m => m.IsLoaded);
            }
        }

        /// <summary>
        /// True when the XZ route from currentWorldPosition to stopOver is blocked by another
        /// marionette or by one of its other landing spots. A stop without a world point counts as
        /// blocked, and no stop counts as clear. Example: from (0,0) to (3,4) the distance is 5, so
        /// the corridor runs 5.5 ahead along front (0.6, 0.8) with side (0.8, -0.6).
        /// </summary>
        public bool CheckNearMiss(LandingSpot stopOver, long marionetteId, Vector3 currentWorldPosition)
        {
            if (stopOver == null)
            {
                return false;
            }

            var pointOption = stopOver.GetWorldPointOfLandingSpot();
            if (!pointOption.HasValue)
            {
                return true;
            }
            var point = pointOption.Value;

            var current = currentWorldPosition;

            var point2 = new Vector2(point.x, point.z);
            var current2 = new Vector2(current.x, current.z);

            var distance = point2 - current2;

            Vector2 normalizedFront = distance.normalized;
            Vector2 normalizedSide = new Vector2(normalizedFront.y, -normalizedFront.x); // perpendicular

            float range = distance.magnitude + AdditionalFrontDistance;

            foreach (var marionette in marionettes)
            {
                if (marionette.MarionetteId == marionetteId)
                {
                    // The moving marionette is never its own obstacle.
                    continue;
                }
                // current2 is widened to Vector3 as (x, z, 0), which IsObstacleOnRoute relies on.
                if (IsObstacleOnRoute(current2, marionette.transform.position, normalizedFront, normalizedSide, range))
                {
                    return true;
                }

                foreach (var landingSpot in marionette.CurrentLandingSpots)
                {
                    // Skips the spot the other marionette currently stands on; its body position
                    // was already tested just above.
                    if (landingSpot.Equals(marionette.CurrentLandingSpot))
                    {
                        continue;
                    }

                    var staticPos = landingSpot.GetWorldPointOfLandingSpot();
                    if (!staticPos.HasValue)
                    {
                        continue;
                    }

                    if (IsObstacleOnRoute(current2, staticPos.Value, normalizedFront, normalizedSide, range))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsObstacleOnRoute(Vector3 marionettePosition, Vector3 obstaclePosition, Vector2 normalizedFront, Vector2 normalizedSide, float range)
        {
            // marionettePosition carries world z in its y because it arrives as a widened Vector2,
            // while obstaclePosition is a true world position, so its z is used.
            var obstacle = new Vector2(obstaclePosition.x - marionettePosition.x, obstaclePosition.z - marionettePosition.y);
            float positionOnFront = Vector2.Dot(normalizedFront, obstacle);
            float positionOnSide = Vector2.Dot(normalizedSide, obstacle);

            // The obstacle must be strictly ahead, within range, and less than 0.375 to either
            // side. Example: front (0.6, 0.8) and offset (1.5, 2.2) give 2.66 ahead and -0.12
            // aside, so it blocks. A zero-length route gives a zero front vector and 0 ahead, so
            // nothing blocks.
            if (0 < positionOnFront && positionOnFront < range
                && Mathf.Abs(positionOnSide) < CaptainWidth / 2)
            {
                return true;
            }

            return false;
        }

        public bool CanEnterMarionette()
        {
            float time = Time.time;

            // The stamp moves only on success, so refused calls don't extend the wait: a success
            // at 10.0 means a call at 10.2 is refused and a call at 10.25 is allowed.
            if (lastTimeEnterMarionette + EnterMarionetteInterval > time)
            {
                return false;
            }
            else
            {
                lastTimeEnterMarionette = time;
                return true;
            }
        }

        public bool CanInstantiateMarionette()
        {
            float time = Time.time;

            // Same scheme with a one-second wait; both stamps start at 0, so the first call
            // succeeds once Time.time reaches the interval.
            if (lastTimeInstantiateMarionette + InstantiateMarionetteInterval > time)
            {
                return false;
            }
            else
            {
                lastTimeInstantiateMarionette = time;
                return true;
            }
        }
    }
}
