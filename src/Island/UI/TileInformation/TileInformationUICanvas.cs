/*
 * Opens the tile information prefab as a modal canvas in a scene and passes a caller to its root,
 * which builds the UI. The id-only overload uses the base caller, which gives the close-only view.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileInformation
{
    public class TileInformationUICanvas : AnimationUICanvasBehaviour
    {
        [SerializeField] private TileInformationUIRoot root;

        public override bool IsModal
        {
            get { return true; }
        }

        public override bool IsPrefab
        {
            get { return true; }
        }

        public static void Open(long ownedTileId, Scene scene)
        {
            Open(new TileInformationUICaller(ownedTileId), scene);
        }

        public static void Open(TileInformationUICaller caller, Scene scene)
        {
            var ui = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<TileInformationUICanvas>(
                    "Prefabs/Island/UI/TileInformationUI");
            // The caller reaches the root before Show, so the UI is built from it before it
            // appears.
            ui.Init(caller);
            ui.Show();
        }

        public void Init(TileInformationUICaller caller)
        {
            root.Init(caller);
        }

        public override bool OnSystemBackWhenOpening()
        {
            // System back takes the same path as the close button, so the caller's OnClose runs
            // its follow-up.
            root.Close();
            return false;
        }
    }
}
