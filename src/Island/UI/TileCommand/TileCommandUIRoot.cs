using UnityEngine;

namespace Belretec.Island.UI.TileCommand
{
    /// <summary>
    /// Root of the tile command menu; its builder holds the parts the commands open.
    /// </summary>
    public class TileCommandUIRoot : IslandSingletonMonoBehaviour<TileCommandUIRoot>
    {
        [SerializeField] private TileCommandUIBuilder builder;

        public TileCommandUIBuilder Builder
        {
            get { return builder; }
        }
    }
}
