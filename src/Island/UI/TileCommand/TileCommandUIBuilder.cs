using Belretec.Island.UI.TileInformation;
using UnityEngine;

namespace Belretec.Island.UI.TileCommand
{
    /// <summary>
    /// Holds the prefabs of the tile command menu: the canvas that blocks input while a command
    /// waits for the server.
    /// </summary>
    public class TileCommandUIBuilder : MonoBehaviour
    {
        [SerializeField] private BlockUICanvas blockUIPrefab;

        public BlockUICanvas BlockUIPrefab
        {
            get { return blockUIPrefab; }
        }
    }
}
