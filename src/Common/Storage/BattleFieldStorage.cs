using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Storage
{
    /// <summary>
    /// Cached access to battle stages, with lookups by field id and by public flag.
    /// </summary>
    public class BattleFieldStorage : BaseStorage<BattleFieldStorage, BattleFieldData>
    {
        /// <summary>
        /// Mod決定アルゴリズムで選ばれたステージのデータを返す
        /// </summary>
        public BattleFieldData GetPublicModData(long source)
        {
            // Public stages are taken in id order, because GetAll sorts the list.
            var datas = this.GetDataByPublic(true);
            // The counter starts at source % count and counts down to 0, so it picks index
            // source % count. For count 3 and source 4, that is index 1. A negative source leaves
            // the counter below 0, and the method falls back to the first stage.
            var @base = source % datas.Count();
            foreach (var data in datas)
            {
                if (@base == 0) return data;
                @base--;
            }
            return datas.First();
        }

        /// <summary>
        /// Mod決定アルゴリズムで選ばれたステージのデータを返す
        /// </summary>
        public Elrezo.Option<BattleFieldData> GetPublicModDataOpt(long source)
        {
            var data = this.GetPublicModData(source);
            return data == null ? Elrezo.Option<BattleFieldData>.None() : Elrezo.Option<BattleFieldData>.Some(data);
        }

        /// <summary>
        /// Loads all rows first so the filter sees the full table.
        /// </summary>
        public IEnumerable<BattleFieldData> GetDataByPublic(bool isPublic)
        {
            this.GetAll();
            return this.dataList.Where(data => data.isPublic == isPublic);
        }

        /// <summary>
        /// Returns null when no row has that field id.
        /// </summary>
        public BattleFieldData GetDataByFieldId(long fieldId)
        {
            this.GetAll();
            return this.dataList.Find(data => data.fieldId == fieldId);
        }

        public Elrezo.Option<BattleFieldData> GetDataByFieldIdOpt(long fieldId)
        {
            var data = this.GetDataByFieldId(fieldId);
            return data != null ? Elrezo.Option<BattleFieldData>.Some(data) : Elrezo.Option<BattleFieldData>.None();
        }
    }
}
