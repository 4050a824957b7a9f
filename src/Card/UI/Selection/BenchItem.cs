/*
 * Holds one bench slot's id and its nullable value, where null means an empty slot. OnIniting sets
 * both without notice, while SetValue replaces the value and raises onValueChanged for listeners
 * such as builders.
 */
using Belretec.Card.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Selection
{
    /// <summary>
    /// ベンチの中身表示オブジェクト
    /// </summary>
    public class BenchItem : MonoBehaviour
    {
        public int BenchId { get; protected set; }
        public long? Value { get; protected set; }

        public bool IsDefined
        {
            get { return Value != null; }
        }

        public event System.Action onValueChanged;

        /// <summary>
        /// Does not raise onValueChanged, so listeners see the initial value only when they read it
        /// themselves.
        /// </summary>
        public virtual void OnIniting(int benchId, long? value=null)
        {
            BenchId = benchId;
            Value = value;
        }

        public void SetValue(long? value)
        {
            Value = value;
            OnValueChanged();
        }

        void OnValueChanged()
        {
            onValueChanged.SafeCall();
        }
    }
}
