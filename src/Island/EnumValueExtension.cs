using System;

namespace Belretec.Island
{
    /// <summary>
    /// The number behind an enum value or a constant, as an int or as another numeric type.
    /// </summary>
    public static class EnumValueExtension
    {
        public static int Value(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static T CastValue<T>(this IConvertible value)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
