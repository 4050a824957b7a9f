/*
 * Looks up the positions of one formation after loading and id-sorting the whole table.
 * GetDataByFormationId filters the cached list lazily, and the other methods build on that filter
 * or on a direct search.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Storage
{
    public class FormationPositionStorage : BaseStorage<FormationPositionStorage, FormationPositionData>
    {
        public IEnumerable<FormationPositionData> GetDataByFormationId(long formationId)
        {
            this.GetAll();
            return this.dataList.Where(data => data.formationId == formationId);
        }

        public Elrezo.Option<FormationPositionData> GetDataByFormationIdAndOrder(long formationId, int layoutOrder)
        {
            this.GetAll();
            // Takes the first slot matching both formation and layout order; None if no slot has
            // that order.
            var found = this.dataList.Find(data => data.formationId == formationId && data.layoutOrder == layoutOrder);
            return found != null ? new Elrezo.Some<FormationPositionData>(found) : new Elrezo.None<FormationPositionData>() as Elrezo.Option<FormationPositionData>;
        }

        public Dictionary<int, FormationPositionData> GetDefaultPositions(long formationId)
        {
            var dic = new Dictionary<int, FormationPositionData>();
            foreach (var data in this.GetDataByFormationId(formationId))
            {
                // Keys slots by defaultColor; two slots in one formation with the same color make
                // Add throw.
                dic.Add(data.defaultColor, data);
            }
            return dic;
        }
    }
}
