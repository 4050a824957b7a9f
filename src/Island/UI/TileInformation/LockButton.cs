using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Island.UI.TileInformation
{
    /// <summary>
    /// Lock button of the tile information window: each tap asks the server for the opposite
    /// lock state of the tile.
    /// </summary>
    public class LockButton : ButtonEventTrigger
    {
        [SerializeField] private TileInformationUIRoot root;

        /// <summary>
        /// The lock state is read from the tile on each tap (TileInformationUIRoot.Lock), so
        /// nothing is kept here.
        /// </summary>
        public void Init(bool isLocked)
        {
        }

        protected override void Start()
        {
            base.Start();

            onClick.RemoveAllListeners();
            onClick.AddListener(() => root.Lock(Init));
        }
    }
}
