/*
 * Stores weighted omen types for summon effects and turns the rows of one omen set and rank into a
 * weight table keyed by the effect enum. A switch maps the integer codes from the table to enum
 * values, and unknown codes are logged and treated as Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class SummonOmenRatioData : BaseStorageData
    {
        public long summonOmenSetId;
        public int maxRank;
        public int omenType;
        public int weight;
    }

    public class SummonOmenRatioStorage : BaseStorage<SummonOmenRatioStorage, SummonOmenRatioData>
    {
        public Dictionary<SummonEffectOmenType, int> GetOmenTypeWeightsForDraw(long omenSetId, int maxRank)
        {
            // Filters all rows by set id and exact maxRank, then keys each row by its converted
            // omen type. For set 5 and rank 3 with rows (0, 70) and (2, 30), the result is
            // {Default: 70, SpotLight: 30}, and no match gives an empty dictionary. ToDictionary
            // throws ArgumentException when two matching rows convert to the same type, which
            // includes an unknown code alongside a code 0 row.
            return GetAll()
                .Where(a => a.summonOmenSetId == omenSetId)
                .Where(a => a.maxRank == maxRank)
                .ToDictionary(
                    a => ConvOmenType(a.omenType),
                    a => a.weight);
        }

        private SummonEffectOmenType ConvOmenType(int omenType)
        {
            switch (omenType)
            {
                case 0:
                    return SummonEffectOmenType.Default;

                case 1:
                    return SummonEffectOmenType.Dark;

                case 2:
                    return SummonEffectOmenType.SpotLight;

                case 3:
                    return SummonEffectOmenType.SpotLightWithThreeFeather;

                case 4:
                    return SummonEffectOmenType.PurpleLightWithThreeFeather;

                case 5:
                    return SummonEffectOmenType.PurpleLightWithManyFeather;

                // Unknown codes are logged and fall back to Default instead of throwing.
                default:
                    Debug.LogErrorFormat("undefined omen type {0}", omenType);
                    return SummonEffectOmenType.Default;
            }
        }
    }
}
