/*
 * A button trigger whose enabled-state sound list holds the single MoveUI2 sound from SoundConst,
 * built as a new array on each read.
 */
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input;
using Belretec.Constants;

namespace Belretec.Card.UI.DeckSelect
{
    public class DeckWindowPagerButton : ButtonEventTrigger
    {
        protected override ISoundPlayable[] EnabledButtonSEPaths
        {
            get
            {
                return new ISoundPlayable[] { SoundConst.MoveUI2SEPath };
            }
        }
    }
}
