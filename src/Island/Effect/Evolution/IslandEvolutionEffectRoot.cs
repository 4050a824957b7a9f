/*
 * Scene root for the evolution effect. Start first refreshes the owned-tiles cache, then builds
 * the controller's parameter from the scene argument and subscribes to the finish event, and
 * finally starts playback after loading. With no scene argument, it builds a test parameter from
 * owned tiles in the cache. When the animation finishes, TwinSwapScene is called with a loading
 * screen and a null argument.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Effect;
using Belretec.Common.UI.SceneTransition;
using Belretec.Network.API;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.Effect.Evolution
{
    public class IslandEvolutionEffectRoot : EffectRoot<IslandEvolutionAnimatorController>
    {
        private IEnumerator Start()
        {
            // The cache must be refreshed before Init, because the fallback argument reads tile
            // ids from it.
            yield return StartCoroutine(InitCache());
            Init();
            StartCoroutine(PlayAfterLoading());
        }

        protected override void Init()
        {
            base.Init();
            var parameter = LoadSceneArgument();
            animatorController.Init(parameter);
            animatorController.onFinish += BackScene;
        }

        private IEnumerator InitCache()
        {
            // The cast picks the UpdateCache overload that takes an OwnedTilesResponseInfo and
            // passes null to it.
            yield return StartCoroutine(OwnedTilesCache.Instance.UpdateCache((OwnedTilesResponseInfo) null));
        }

        private IslandEvolutionParameter LoadSceneArgument()
        {
            var parameter = SceneTransitionManager.Instance.GetCurrentSceneArg<IslandEvolutionEffectArgument>();
            if (parameter.IsEmpty)
            {
                Debug.LogWarning("Scene argument is null. Running test argument.");
                var coordinates = new List<HexagonalCoordinates>();
                coordinates.Add(HexagonalCoordinates.Zero);
                coordinates.Add(HexagonalCoordinates.Unit11);
                coordinates.Add(HexagonalCoordinates.Unit09);
                // None of the MoveNext calls below has its result checked. The fallback therefore
                // needs at least five owned tiles: one for the evolved block and four for base
                // blocks.
                var enumerator = OwnedTilesCache.Instance.SafeGetAll().GetEnumerator();

                // 消費素材タイル
                var beforeTileNum = 1;
                var baseTiles = new List<TileBlock>();

                //進化後タイル
                var evolveTile = new TileBlock();
                // The evolved block gets one tile, placed at the origin, using the first cached
                // id.
                for (var description = 0; description < beforeTileNum; description++)
                {
                    enumerator.MoveNext();
                    var positionTile = new PositionedTile(enumerator.Current.tileId, HexagonalCoordinates.Zero);
                    evolveTile.Add(positionTile);
                    var tile = new TileBlock();
                    tile.Add(positionTile);
                }

                // Four base blocks follow, each holding one tile at the origin with the next
                // cached id.
                for (int i = 0; i < IslandEvolutionParameter.MaxBaseCount; i++)
                {
                    enumerator.MoveNext();
                    var tile = new TileBlock();
                    tile.Add(new PositionedTile(enumerator.Current.tileId, HexagonalCoordinates.Zero));
                    baseTiles.Add(tile);
                }

                return new IslandEvolutionParameter(baseTiles, evolveTile);
            }
            else
            {
                // Real argument: its lists pass through IslandEvolutionParameter, which keeps at
                // most four base blocks.
                return new IslandEvolutionParameter(parameter.Get().baseTiles, parameter.Get().evolvedTile);
            }
        }

        private void BackScene()
        {
            Debug.Log("animation finish.");
            SceneTransitionManager.Instance.TwinSwapScene(
                NowLoadingFadeScreen.OpenNowLoadingScreen(true),
                sceneArg: null);
        }
    }
}
