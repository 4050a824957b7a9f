/*
 * Keeps Soldier objects that are no longer in use so they can be reused. A logical clone starts
 * with an empty pool rather than sharing the source's list.
 */
using System.Collections.Generic;
using UnityEngine;
using Belretec.Battle.LogicalClone;


namespace Belretec.Battle {
    public class PoolHandler : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<PoolHandler>  {

        // 使わなくなったら、ここにいれる
        List<Soldier> soldierPool = new List<Soldier>();
        public List<Soldier> SoldierPool {
            get {
                return soldierPool;
            }
        }

        public void LogicalCloneInit(PoolHandler source, LogicalCloneManager cm) {
            cm.RegisterObject(source, this);
            // Soldiers pooled in the source are not carried over to the clone.
            soldierPool = new List<Soldier>();
        }

        public void UpdateLogicalCloneReferences(LogicalCloneManager cm) {
        }
    }
}
