/*
 * Fills the castle tile detail window. Build first creates the window with its close callback,
 * then looks up the owned tile in ClientTileRepository using the id stored on
 * TileCastleInformationUIRoot. The resulting option values go to separate setters for the title,
 * image, production type and explanation. An empty option leads to empty text, or is passed on
 * unchanged, so a missing tile still yields a window. The league icon is filled later by a
 * coroutine, once the user info cache has refreshed.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Island.UI.Common;
using Belretec.Network.API.Models.Responses;
using Belretec.Treasure;
using Belretec.User;
using System;
using System.Collections;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.UI.TileCastleInformation
{
    public class TileCastleInformationUIBuilder : MonoBehaviour
    {
        private const string Title = "島詳細";
        private const string StockpileHeadText = "生産力";

        [SerializeField]
        private RectTransform windowRectTransform = null;
        [SerializeField]
        private RectTransform tileSingleImageParent = null;
        [SerializeField]
        private TileSingleImageBuilder tileSingleImagePrefab = null;
        [SerializeField]
        private UnityEngine.UI.Image tileTitleBaseImage = null;
        [SerializeField]
        private UnityEngine.UI.Text tileTitleText = null;
        [SerializeField]
        private RectTransform tileProductionTypeParent = null;
        [SerializeField]
        private TileProductionTypeBuilder tileProductionTypePrefab = null;
        [SerializeField]
        private RectTransform leagueIconParent = null;
        [SerializeField]
        private UnityEngine.UI.Text explanationText = null;

        /// <summary>
        /// Resolved from the scene singleton on every access; TileCastleInformationUIRoot.Init sets
        /// OwnedTileId just before it calls Build, so the id is ready here.
        /// </summary>
        private TileCastleInformationUIRoot Root { get { return OneSceneSingletonMonoBehaviour<TileCastleInformationUIRoot>.Instance; } }

        public void Build(Action onClose)
        {
            this.CreateWindow(onClose);

            var ctOptrion = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(this.Root.OwnedTileId);

            // The tile id is derived once and shared by the title, image and production-type
            // setters; an absent tile gives an empty option to all of them.
            var tileIdOption = ctOptrion.Map(clientTile => clientTile.TileId);
            this.SetTitle(tileIdOption);
            this.SetTileImage(tileIdOption);
            this.SetType(tileIdOption);
            // The league icon depends on the user rather than the tile, so it receives only its
            // parent transform.
            this.SetLeagueIcon(this.leagueIconParent);
            var explanationOption = ctOptrion.FlatMap(clientTile => clientTile.TileData);
            this.SetExplanation(explanationOption);
        }

        private void CreateWindow(Action onClose)
        {
            var window = WindowInstantiater.CreateWindow(
                this.windowRectTransform,
                onClose,
                title: Title
            );
            window.ShowBottomBar(true);
        }

        private void SetTileImage(Option<long> tileId)
        {
            // With no prefab assigned, the image area is left blank instead of throwing.
            if (this.tileSingleImagePrefab == null)
            {
                return;
            }
            var tileImageBuilder = GameObject.Instantiate<TileSingleImageBuilder>(this.tileSingleImagePrefab);
            // Passing false for worldPositionStays keeps the prefab's local layout relative to the
            // new parent instead of preserving its world position.
            tileImageBuilder.transform.SetParent(this.tileSingleImageParent, false);

            tileImageBuilder.Build(tileId);
        }

        private static readonly Color TileTitleBaseColor = new Color(0.6f, 0.3f, 0.3f, 1.0f);

        private void SetTitle(Option<long> tileId)
        {
            // Chains two lookups, from the tile id to the TileStorage master data and then to its
            // name; if either step is empty, the title is empty.
            this.tileTitleText.text = tileId
                .FlatMap(id => TileStorage.Instance.GetDataById(id))
                .Map(tile => tile.tileName)
                .GetOrElse(string.Empty);
            // The base colour is applied whether or not a title was found.
            this.tileTitleBaseImage.color = TileTitleBaseColor;
        }

        private void SetLeagueIcon(RectTransform icon)
        {
            this.StartCoroutine(this.SetLeagueIconCR(icon));
        }

        private IEnumerator SetLeagueIconCR(RectTransform icon)
        {
            // Waits for the cache refresh coroutine to finish before reading, so the icon is built
            // from refreshed user info.
            yield return this.StartCoroutine(UserInfoCache.Instance.UpdateCache());

            // If the cache holds no user info, no icon is created.
            UserInfoCache.Instance.SafeGet().Foreach((UserResponseInfo userInfo) =>
            {
                var ui = UserUIInstantiater.LeagueIcon(icon);
                ui.Build(userInfo.userInfo);
            });
        }

        private void SetType(Option<long> tileId)
        {
            if (this.tileProductionTypePrefab == null)
            {
                return;
            }
            // The displayed production type comes from a new CastleTreasure instance, not from the
            // tile's data.
            var treasureIconOwner = new CastleTreasure();
            var tileProductionType = GameObject.Instantiate<TileProductionTypeBuilder>(tileProductionTypePrefab);
            tileProductionType.transform.SetParent(tileProductionTypeParent, false);
            tileProductionType.Build(Option<ITreasureIconOwner>.Some(treasureIconOwner), true);
        }

        private void SetExplanation(Option<TileData> tileDataOption)
        {
            // Shows empty text when the tile data is absent.
            this.explanationText.text = tileDataOption.Map(tile => tile.explanation).GetOrElse(string.Empty);
        }
    }
}
