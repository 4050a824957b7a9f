using System;
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// A value that goes smoothly from 0 to 1 and back once per period, and tells its listeners
    /// each frame.
    /// </summary>
    public class CycleValue : MonoBehaviour
    {
        [SerializeField]
        private float period = 2f;

        private float time;

        public event Action<float> ValueChanged;

        public float Value { get; private set; }

        private void Update()
        {
            if (period <= 0f)
            {
                return;
            }
            time = (time + Time.deltaTime) % period;
            Value = (1f - Mathf.Cos(2f * Mathf.PI * time / period)) / 2f;
            if (ValueChanged != null)
            {
                ValueChanged(Value);
            }
        }
    }
}
