/*
 * Holds a passive skill's name, explanation and file. Formats file into its prefab and icon paths,
 * both in folder/X/X form.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class PassiveSkillData : BaseStorageData {

    public string name;                      // スキル名
    public string explanation;               // 説明
    public string file;                      // 格納ファイル名

    public static string prefabDir = "Battle/PassiveSkills/{0}/{0}";
    public static string iconDir = "Common/PassiveIcon/{0}/{0}";

    public string PrefabPath { get { return prefabDir.Fmt(file); } }
    public string IconPath { get { return iconDir.Fmt(file); } }
}
}
