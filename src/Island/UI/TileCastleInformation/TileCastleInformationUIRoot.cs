/*
 * Holds the owned tile id for the castle detail screen and links its builder and canvas. Init
 * stores the id first because the builder reads it back through this singleton during Build.
 */
using UnityEngine;

namespace Belretec.Island.UI.TileCastleInformation
{
    public class TileCastleInformationUIRoot : IslandSingletonMonoBehaviour<TileCastleInformationUIRoot>
    {
        [SerializeField]
        private TileCastleInformationUIBuilder builder = null;
        public TileCastleInformationUIBuilder Builder { get { return this.builder; } }
        [SerializeField]
        private TileCastleInformationUICanvas uiCanvas = null;
        public TileCastleInformationUICanvas UICanvas { get { return this.uiCanvas; } }

        public long OwnedTileId { get; protected set; }

        public void Init(long ownedTileId)
        {
            this.OwnedTileId = ownedTileId;

            // Close is handed to the window as its close callback, so closing the window hides
            // this canvas.
            this.Builder.Build(this.Close);
        }

        public void Close()
        {
            this.uiCanvas.Hide();
        }
    }
}
