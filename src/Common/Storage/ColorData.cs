/*
 * Holds a color row's RGB components and image file name. Builds the deck-select frame, ribbon
 * frame and not-browsable image paths by appending file to fixed folders under
 * Textures/Card/Color/.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class ColorData : BaseStorageData {
    public int r;
    public int g;
    public int b;
    public string file;

    public static string colorImageDir = "Textures/Card/Color/";
    public static string deckSelectFrameDir = colorImageDir + "DeckSelectFrame/";
    public static string deckSelectRibbonFrameDir = colorImageDir + "DeckSelectRibbonFrame/";
    public static string deckSelectNoBrowseableDir = colorImageDir + "NoBrowseable/";

    public string DeckSelectFrameImagePath { get { return deckSelectFrameDir + this.file; } }
    public string DeckSelectRibbonFrameImagePath { get { return deckSelectRibbonFrameDir + this.file;} }
    public string DeckSelectNoBrowseableImagePath { get { return deckSelectNoBrowseableDir + this.file; } }
}
}
