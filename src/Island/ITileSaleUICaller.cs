using System.Collections.Generic;

namespace Belretec.Island
{
    /// <summary>
    /// The island state that opened the tile sale dialog: it names the tiles being sold and is
    /// told when the sale is confirmed.
    /// </summary>
    public interface ITileSaleUICaller
    {
        List<long> BeingSoldOwnedTileIds { get; }

        void ClickOKButton();
    }
}
