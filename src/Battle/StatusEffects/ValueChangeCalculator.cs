using System;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// A change of a value by a set number of percentage points. For example, 30 points of 200
    /// give a difference of 60; a negative number lowers the value.
    /// </summary>
    [Serializable]
    public class ValueChangeCalculator
    {
        public int percentPoint;

        public int CalculatePercentPointDifference(int input)
        {
            return percentPoint;
        }

        /// <summary>
        /// Integer division rounds toward zero: 15 points of 10 give 1.
        /// </summary>
        public int CalculateDifference(int input)
        {
            return input * percentPoint / 100;
        }
    }
}
