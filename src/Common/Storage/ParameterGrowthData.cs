/*
 * One growth row: for a patternId and level, ratioPermill scales a card's base stat in
 * thousandths, so 1000 leaves it unchanged.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class ParameterGrowthData : BaseStorageData {
    public long patternId;
    public long level;
    public int ratioPermill;

    /// <summary>
    /// Builds a row in memory with id set to -1L.
    /// </summary>
    public static ParameterGrowthData Create(long patternId, long level, int ratioPermill) {
        var data = new ParameterGrowthData();
        data.id = -1L;
        data.patternId = patternId;
        data.level = level;
        data.ratioPermill = ratioPermill;
        return data;
    }
}
}
