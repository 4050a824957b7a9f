/*
 * Holds the prefab and sprite references that the home plane UI is built from, set through the
 * inspector. It derives from a SingletonMonoBehaviour base, so other code can reach one shared
 * instance of it. The fields are public and also carry SerializeField, and no logic runs here.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UserStatus;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Card.UI.Title;
using UnityEngine;
using Belretec.Home.UI.Background;

namespace Belretec.Home
{
    public class PlaneUIAssets : SingletonMonoBehaviour<PlaneUIAssets>
    {
        [SerializeField]
        public PlaneBackgroundUI backgroundUIPrefab;

        [SerializeField]
        public PlaneParentUI planeParentUIPrefab;

        [SerializeField]
        public UserStatusUI userStatusUIPrefab;

        [SerializeField]
        public PlaneOverlayUI overlayUIPrefab;

        /// <summary>
        /// The side and centre cloth sprites are kept as separate assets.
        /// </summary>
        [SerializeField]
        public Sprite backgroundClothSideSprite;

        [SerializeField]
        public Sprite backgroundClothCenterSprite;

        [SerializeField]
        public TilePatternBackground tilePatternBackgroundPrefab;

        [SerializeField]
        public ImageFader wallpaperPrefab;

        /// <summary>
        /// A bare RectTransform prefab for the full-screen pillars.
        /// </summary>
        [SerializeField]
        public RectTransform fullScreenPillarPrefab;

        [SerializeField]
        public TitleBarBuilder titleBarPrefab;

        [SerializeField]
        public SubTitleBuilder subTitlePrefab;

        [SerializeField]
        public BackButton backButtonPrefab;

        [SerializeField]
        public HomeButton homeButtonPrefab;
    }
}
