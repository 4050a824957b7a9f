/*
 * Uses the shared palette item builder with the plain PaletteItem type for the repatration
 * palette.
 */
using Belretec.Card.UI.Selection;
using JetBrains.Annotations;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class RepatrationPaletteItemBuilder : PaletteItemBuilder<PaletteItem>
    {
    }
}
