/*
 * Holds a skill area's file and appends it to Textures/Card/Area/ for the area image, with a fixed
 * SkillEmpty path in the same folder.
 */
using Elrezo;

namespace Belretec.Common.Storage {
// 範囲
public class SkillAreaData : BaseStorageData {
    public string file;                 // 格納ファイル名

    public static string imageDir = "Textures/Card/Area/";
    public static string undefinedAreaImageFullPath = SkillAreaData.imageDir + "SkillEmpty";

    public string AreaImagePath { get { return imageDir + file; } }
}
}
