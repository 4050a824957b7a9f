/*
 * One experience table row giving the cumulative experience at a level; ExperienceStorage builds
 * fallback rows with Create.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class ExperienceData : BaseStorageData {
    public int level;
    public int totalExperience;

    public static int undefinedExperinece = 0;

    public static ExperienceData Create(long level, int totalExperience) {
        var exp = new ExperienceData();
        exp.id = level;
        exp.totalExperience = totalExperience;
        return exp;
    }
}
}
