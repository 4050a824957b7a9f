/*
 * Finds the growth row for a parameter pattern and level by reloading and scanning all rows.
 * CardData.GetHP and GetAttack fall back to base stats when this returns None.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class ParameterGrowthStorage : BaseStorage<ParameterGrowthStorage, ParameterGrowthData> {
    private static int minusLevelRatio = 1000;

    public Option<ParameterGrowthData> GetDataByPatternIdAndLevel(long parameterPatternId, long level) {
        LoadAll();
        foreach (var data in GetAll()) {
            if (data.patternId == parameterPatternId && data.level == level) {
                return new Some<ParameterGrowthData>(data);
            }
        }
        return new None<ParameterGrowthData>();
    }
}
}
