/*
 * Captain test double: the id loads its card data from CardStorage, the id is written back onto
 * that data, and SetOwner sets the owning player directly.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class DummyCaptain : Captain
    {
        public DummyCaptain(long id)
        {
            SetId(id);
        }

        public void SetId(long id)
        {
            // id から取るぜ
            CardData = CardStorage.Instance.GetDataById(id).Value;
            CardData.id = id;
        }

        public void SetOwner(Player owner)
        {
            Owner = owner;
        }
    }
}
