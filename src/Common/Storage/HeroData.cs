/*
 * Holds one heroine's profile text. Every profile field, including age, height and weight, is kept
 * as a string, so no numeric checks apply here.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class HeroData : BaseStorageDataWithSortingOrder {

    public string mainName;                           // ヒロイン名
    public string subName;                            // ヒロイン名（サブ）
    public string readingName;                        // ヒロイン名（読み仮名）
    /// <summary>
    /// CardData.CardStudentThumbnailImagePath formats this value into the student thumbnail path.
    /// </summary>
    public string file;                               // 画像ファイル名（カードの画像ファイル名と同じファイルから引ける）
    public string birthday;                           // 誕生日
    public string age;                                // 年齢
    public string height;                             // 身長
    public string weight;                             // 体重
    public string schoolYear;                         // 学年
    public string country;                            // 出身地
    public string favorite;                           // 好きなもの
    public string unfavorite;                         // 嫌いなもの
    public string history;                            // 過去
    public string characterVoice;                     // ヒロインCV

}
}
