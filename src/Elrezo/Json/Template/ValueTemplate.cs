/*
 * Handles scalar values: strings, booleans, numbers, chars, enums, dates and Nullable types, plus
 * object and JValue, which pass JSON values through untouched. Writing narrows each value to a
 * string, bool, long, double, or an empty dictionary for a plain object. Reading converts such a
 * value to the requested type, accepting text or numbers where the target allows. Nullable reading
 * goes back to the repository for the underlying type, so SetReopsitory must have run.
 */
using System;
using System.Globalization;

namespace Elrezo.Json.Template
{

    /// <summary>
    /// 文字列・真偽値・数値・列挙・日時・Nullable と、変換せずに扱う object / JValue のテンプレート。
    /// Integers and enums are written as long, other numbers as double, dates as
    /// "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    public class ValueTemplate : DynamicJsonizeTemplate
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        TemplateRepository repository;

        public bool IsTarget(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(object) || t == typeof(JValue) || Nullable.GetUnderlyingType(t) != null;
        }

        public void SetReopsitory(TemplateRepository repository)
        {
            this.repository = repository;
        }

        public object ToJsonValue(object obj)
        {
            // Values already in JSON form are returned unchanged.
            if (obj is string || obj is bool || obj is double || obj is long)
            {
                return obj;
            }
            if (obj is float || obj is decimal)
            {
                // float and decimal both become double, so a decimal keeps only as many
                // significant digits as a double holds.
                return Convert.ToDouble(obj, CultureInfo.InvariantCulture);
            }
            if (obj is char)
            {
                return obj.ToString();
            }
            // The remaining primitives, such as int, byte and ulong, become long, and an enum
            // becomes its number, not its name. A ulong above long.MaxValue throws
            // OverflowException.
            if (obj is Enum || obj is IConvertible && obj.GetType().IsPrimitive)
            {
                return Convert.ToInt64(obj, CultureInfo.InvariantCulture);
            }
            if (obj is DateTime)
            {
                // Time is kept to the second; fractional seconds and the DateTime Kind are not
                // written.
                return ((DateTime)obj).ToString(DateFormat, CultureInfo.InvariantCulture);
            }
            if (obj is JValue)
            {
                return ((JValue)obj).jsonObject;
            }
            // a plain object has no fields to write
            return new System.Collections.Generic.Dictionary<string, object>();
        }

        public object FromJsonValue(Type t, object v)
        {
            if (t == typeof(JValue))
            {
                // JValue wraps even null, since the repository passes null through only for
                // JValue.
                return new JValue(v);
            }
            if (t == typeof(object))
            {
                return v;
            }
            var underlying = Nullable.GetUnderlyingType(t);
            if (underlying != null)
            {
                // The value is read as the underlying type, such as int for int?. A null value
                // does not reach this point, because the repository returns null for a Nullable
                // type first.
                return repository.FromJsonValue(underlying, v);
            }
            if (t == typeof(string))
            {
                return v is string ? v : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (t == typeof(bool))
            {
                if (v is bool)
                {
                    return v;
                }
                if (v is string)
                {
                    // bool.Parse accepts "true" or "false" in any letter case and throws
                    // FormatException for other text. A number counts as true when it is non-zero,
                    // so 2 gives true.
                    return bool.Parse((string)v);
                }
                return Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
            }
            if (t == typeof(DateTime))
            {
                if (v is string)
                {
                    // Reads the written "yyyy-MM-dd HH:mm:ss" form as well as other
                    // invariant-culture date text. Any value that is not a string throws.
                    return DateTime.Parse((string)v, CultureInfo.InvariantCulture);
                }
                throw new FormatException("A date must be a JSON string: " + v);
            }
            if (t.IsEnum)
            {
                if (v is string)
                {
                    // Text is parsed as a case-sensitive member name or as a number in text. A
                    // JSON number is taken as the underlying value, so 3 gives the member with
                    // value 3, or an unnamed value if none has it.
                    return Enum.Parse(t, (string)v);
                }
                return Enum.ToObject(t, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            }
            if (t == typeof(char))
            {
                var s = Convert.ToString(v, CultureInfo.InvariantCulture);
                // Only the first character of the text is kept, and empty text gives '\0'.
                return s.Length > 0 ? s[0] : '\0';
            }
            // Other primitives and decimal are converted from a long, double or text. For example,
            // the double 3.7 read as int gives 4, because the conversion rounds. Values out of
            // range throw OverflowException.
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }
}
