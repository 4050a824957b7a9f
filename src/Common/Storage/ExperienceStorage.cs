/*
 * Maps between levels and cumulative experience using the ExperienceData table. GetLevel reads the
 * table through SQL, the lookups read the loaded rows, and the next-experience helpers combine
 * both.
 */
using Elrezo;
using Elrezo.Sqlite;

namespace Belretec.Common.Storage {
public class ExperienceStorage : BaseStorage<ExperienceStorage, ExperienceData> {

    const int errorLevelTotalExperience = 0;

    public Option<ExperienceData> GetDataByLevel(long level) {
        return GetAll()
            .FirstOpt(data => data.level == level);
    }

    public ExperienceData SafeGetDataByLevel(long level) {
        // When no row exists for the level, the fallback row carries a total of 0.
        return GetDataByLevel(level).GetOrElse(ExperienceData.Create(level, errorLevelTotalExperience));
    }

    public long GetLevel(long totalExperience) {
        var level = 1L;
        var db = StorageRoot.Instance.Database;
        // SQLite fills the bare columns from the row that holds the MAX, so id comes from the
        // highest threshold not above totalExperience. Level 1 is used when no row comes back.
        var dr = db.Database.ExecuteQuery2("SELECT * , MAX(totalExperience) FROM ExperienceData WHERE totalExperience <= '" + totalExperience + "'");
        if (dr.Rows.Count > 0) {
            level = dr.Rows[0].GetAsLong("id");
        }
        return level;
    }

    public long GetNextExperience(long totalExperience, int step = 1) {
        var level = GetLevel(totalExperience);
        // This is the experience still needed: with 150 total, level 2, and level 3 at 300, the
        // result is 150. If the target level has no row, the fallback total of 0 is used.
        return SafeGetDataByLevel(level + step).totalExperience - totalExperience;
    }

    public long GetMaxNextExperience(long totalExperience, int step = 1) {
        var level = GetLevel(totalExperience);
        // This is the width of the level band, independent of how far the player has progressed
        // within it.
        return SafeGetDataByLevel(level + step).totalExperience - SafeGetDataByLevel(level).totalExperience;
    }
}
}
