/*
 * Holds an active skill row and turns its handler, file and nameImage values into resource paths
 * of the form folder/X/X, so a handler X maps to "Battle/SkillHandlers/X/X". Its areaId resolves
 * to a SkillAreaData row through SkillAreaStorage on each read.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class MainSkillData : BaseStorageData {

    public string name;                 // スキル名
    public int cost;                    // コスト
    public int initCharge;              // 最初のチャージ数
    public string handler;               // スキルハンドラーファイル名
    public string file;                 // エフェクトファイル名
    public string explanation;          // 説明
    public string nameImage;            // ネームイメージファイル名
    public long areaId;                    // 範囲ID

    public static string handlerDir = "Battle/SkillHandlers/{0}/{0}";
    public static string skillDir = "Battle/Skills/{0}/{0}";
    public static string nameImageDir = "Battle/SkillName/{0}/{0}";

    public string HandlerPath { get { return handlerDir.Fmt(handler); } }
    public string SkillPath { get { return skillDir.Fmt(file); } }
    public string NamePrefabPath { get { return nameImageDir.Fmt(nameImage); } }

    public Option<SkillAreaData> SkillAreaData { get { return SkillAreaStorage.Instance.GetDataById(areaId); } }
}
}
