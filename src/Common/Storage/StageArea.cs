/*
 * Describes stage area rows, each on a stage map, and derives resource paths, a BGM sound and the
 * owning map from their fields. Every path inserts file into a fixed format, and the map is looked
 * up in StageMapStorage on each access.
 */
using System;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Common.Storage
{
    // stage_areaテーブルのデータ（紐付けはstage_map ）
    [Serializable]
    public class StageAreaData : BaseStorageData
    {
        public long mapId; // stage_mapテーブルのidで紐付け
        public string name; // エリアの名前
        public int stageType;
        public bool enabled; // マップ画面に表示するかどうか
        public int clientVersion; // クライアントバージョン情報
        public int symbolType; // マップ上の種類
        public string file;
        public long startScenarioId; // ステージ開始の時のシナリオのid
        public long clearScenarioId; // ステージクリア時のシナリオのid
        public string bgm; // ステージ毎に決められたBGMの名前

        /// <summary>
        /// The format uses file twice, so file "abc" gives "Quest/AreaMap/abc/abc"; the replay and
        /// area paths follow the same pattern.
        /// </summary>
        public string MapImageFullPath
        {
            get { return "Quest/AreaMap/{0}/{0}".Fmt(file); }
        }

        public string ScenarioReplayButtonImageFullPath
        {
            get { return "Quest/Replay/{0}/{0}".Fmt(file); }
        }

        /// <summary>
        /// Unlike the other formats, this one inserts file once, so "abc" gives
        /// "Quest/AreaSymbol/abc".
        /// </summary>
        public string symbolPrefabFullPath
        {
            get { return "Quest/AreaSymbol/{0}".Fmt(file); }
        }

        public string AreaPrefabFullPath
        {
            get { return "Quest/StageArea/{0}/{0}".Fmt(file); }
        }

        /// <summary>
        /// Builds a new sound descriptor on each read, with "Download/BGM/" plus bgm as the path
        /// and bgm itself as the name.
        /// </summary>
        public ISoundPlayable BGM
        {
            get { return SoundInfo.BGM("Download/BGM/{0}".Fmt(bgm), bgm); }
        }

        public Elrezo.Option<StageMapData> StageMapOpt
        {
            // Looks up mapId in StageMapStorage on every access.
            get { return StageMapStorage.Instance.GetDataById(mapId); }
        }
    }

    // stage_area ストレージ
    public class StageAreaStorage : BaseStorage<StageAreaStorage, StageAreaData>
    {
    }
}
