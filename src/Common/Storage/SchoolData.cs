/*
 * Holds a school row and builds its image path by appending file to Textures/Card/School/, beside
 * a fixed UndefinedBadge path.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class SchoolData : BaseStorageDataWithSortingOrder {

    public string name;
    public string file;
    public string mnemonic;

    public static string imageDir = "Textures/Card/School/";
    public static string undefinedBadgeImageFullPath = imageDir + "UndefinedBadge";

    public string ImagePath { get { return imageDir + file; } }
}
}
