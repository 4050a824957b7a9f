/*
 * Collects the root UI canvases of a plane scene and exposes their child parts to screen code. The
 * constructor copies the four canvases from a PlaneRootUIGroup, along with the scene they belong
 * to. The background and overlay getters check their canvas for null first, so a missing canvas
 * yields null instead of an exception. The back and home button owners start unset and are filled
 * in later through chainable setters that return this object.
 */
using System.Collections.Generic;
using Belretec.Common.UI.UICanvas;
using Belretec.Card.UI.BackButton;
using Belretec.Home.UI.Background;
using Belretec.Card.UI.HomeButton;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Common.UI.UserStatus;

namespace Belretec.Home
{
    /// <summary>
    /// The canvas properties have private setters, so the canvases are fixed for this object's
    /// lifetime; only the two button owners can change after construction.
    /// </summary>
    public class PlaneParentUIExternalObjects
    {

        /// <summary>
        /// Takes the canvases from uis at construction time, so if a canvas in uis is replaced
        /// later, this object still holds the old one.
        /// </summary>
        public PlaneParentUIExternalObjects(PlaneRootUIGroup uis, Scene scene)
        {
            Scene = scene;
            BackgroundUI = uis.BackgroundUI;
            PlaneParentUI = uis.PlaneParentUI;
            UserStatusUI = uis.UserStatusUI;
            OverlayUI = uis.OverlayUI;
        }


        /// <summary>
        /// Yields the canvases in a fixed order: background, plane parent, user status, then
        /// overlay. A null canvas is still yielded, so callers that loop over them must handle
        /// null.
        /// </summary>
        public IEnumerable<UICanvasBehaviour> UICanvases
        {
            get
            {
                yield return BackgroundUI;
                yield return PlaneParentUI;
                yield return UserStatusUI;
                yield return OverlayUI;
            }
        }

        public Scene Scene { get; private set; }

        public PlaneBackgroundUI BackgroundUI { get; private set; }

        public PlaneParentUI PlaneParentUI { get; private set; }

        public UserStatusUI UserStatusUI { get; private set; }

        public PlaneOverlayUI OverlayUI { get; private set; }

        /// <summary>
        /// The == null test on a MonoBehaviour uses Unity's overloaded equality, so a destroyed
        /// component also counts as null. The lambda runs only after the test passes, which means
        /// it can read the canvas's members without hitting a null reference.
        /// </summary>
        private T NullCheck<T>(MonoBehaviour checkingObject, System.Func<T> func) where T : class
        {
            if (checkingObject == null)
            {
                return null;
            }
            return func();
        }

        /// <summary>
        /// The canvas is read when the call is made, not captured earlier, so a later null or
        /// destroyed BackgroundUI is noticed on each access.
        /// </summary>
        private T NullCheckBackground<T>(System.Func<T> func) where T : class
        {
            return NullCheck(BackgroundUI, func);
        }

        /// <summary>
        /// Guards accesses to the plane parent canvas in the same way as the other two null-check
        /// helpers.
        /// </summary>
        private T NullCheckPlaneParentUI<T>(System.Func<T> func) where T : class
        {
            return NullCheck(PlaneParentUI, func);
        }

        /// <summary>
        /// Guards the overlay accessors below: with no overlay canvas, LoadingMark, the pillars and
        /// TitleBar all return null.
        /// </summary>
        private T NullCheckOverlay<T>(System.Func<T> func) where T : class
        {
            return NullCheck(OverlayUI, func);
        }


        // BackgroundUI
        public BlockCover BlockCover
        {
            get
            {
                // Returns null when BackgroundUI is missing; the background getters that follow
                // share this pattern.
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.BlockCover;
                });
            }
        }

        public ModalPanel ModalPanel
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.ModalPanel;
                });
            }
        }

        public Wallpaper Wallpaper
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.Wallpaper;
                });
            }
        }

        public TilePattern TilePattern
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.TilePattern;
                });
            }
        }

        public CenterCloth CenterCloth
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.CenterCloth;
                });
            }
        }

        public TopCloth TopCloth
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.TopCloth;
                });
            }
        }

        public BottomCloth BottomCloth
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.BottomCloth;
                });
            }
        }

        public SubTitle SubTitle
        {
            get
            {
                return NullCheckBackground(() =>
                {
                    return BackgroundUI.SubTitle;
                });
            }
        }

        // OverlayUI
        public LoadingMark LoadingMark
        {
            get
            {
                // Returns null when OverlayUI is missing; the overlay getters that follow share
                // this pattern.
                return NullCheckOverlay(() =>
                {
                    return OverlayUI.LoadingMark;
                });
            }
        }

        public LeftPillar LeftPillar
        {
            get
            {
                return NullCheckOverlay(() =>
                {
                    return OverlayUI.LeftPillar;
                });
            }
        }

        public RightPillar RightPillar
        {
            get
            {
                return NullCheckOverlay(() =>
                {
                    return OverlayUI.RightPillar;
                });
            }
        }

        public TitleBar TitleBar
        {
            get
            {
                return NullCheckOverlay(() =>
                {
                    return OverlayUI.TitleBar;
                });
            }
        }


        // Button

        public IBackButtonOwner BackButtonOwner { get; private set; }
        /// <summary>
        /// Returns this, so it can be chained with SetHomeButtonOwner on one expression; passing
        /// null clears the owner.
        /// </summary>
        public PlaneParentUIExternalObjects SetBackButtonOwner(IBackButtonOwner owner)
        {
            BackButtonOwner = owner;
            return this;
        }

        public IHomeButtonOwner HomeButtonOwner { get; private set; }
        /// <summary>
        /// Returns this for chaining, in the same way as SetBackButtonOwner.
        /// </summary>
        public PlaneParentUIExternalObjects SetHomeButtonOwner(IHomeButtonOwner owner)
        {
            HomeButtonOwner = owner;
            return this;
        }
    }
}
