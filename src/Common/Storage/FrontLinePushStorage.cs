/*
 * Reads the inverse cost from row id clamp(delta, -2500, 2500) + 2501, so 0 reads id 2501; a
 * missing row gives 100.
 */
using UnityEngine;

namespace Belretec.Common.Storage
{
    public class FrontLinePushStorage : BaseStorage<FrontLinePushStorage, FrontLinePushData>
    {
        public int GetInverseCost(int deltaDistance)
        {
            return this.GetDataById(Mathf.Clamp(deltaDistance, -2500, 2500) + 2500 + 1)
                .Map(a => a.inverseCost).GetOrElse(100);
        }
    }
}
