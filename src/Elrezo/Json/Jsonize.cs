/*
 * Deserialize runs a recursive-descent Reader over the text: ReadValue picks the object, array,
 * string, literal or number reader from the first character, and each reader advances one shared
 * position and reports errors at it. Whitespace is skipped between tokens, and only whitespace may
 * follow the single top-level value. Serialize walks a value recursively and chooses the JSON form
 * by runtime type in a fixed order, so strings, booleans and numbers are matched before
 * dictionaries and other enumerables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Elrezo.Json
{

    /// <summary>
    /// JSONテキストと、bool, long, double, string, List&lt;object&gt;, Dictionary&lt;string, object&gt; からなる値との変換。
    /// Integers are read as long and other numbers as double; a malformed text throws FormatException.
    /// </summary>
    public static class Jsonize
    {

        /// <summary>
        /// A null text throws ArgumentNullException; empty or all-whitespace text reaches Peek at
        /// the end and throws FormatException "Unexpected end".
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException("json");
            }
            var reader = new Reader(json);
            reader.SkipSpace();
            var v = reader.ReadValue();
            reader.SkipSpace();
            // Only one top-level value is allowed, e.g. "1 2" reads 1 and then fails at position
            // 2.
            if (!reader.End)
            {
                throw reader.Error("Unexpected text after the value");
            }
            return v;
        }

        public static string Serialize(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            // The order matters: string must come before IEnumerable because a string enumerates
            // its chars, and bool before IConvertible, where Convert.ToString would give True
            // instead of true.
            if (v == null)
            {
                sb.Append("null");
            }
            else if (v is string)
            {
                WriteString(sb, (string)v);
            }
            else if (v is bool)
            {
                sb.Append((bool)v ? "true" : "false");
            }
            else if (v is double || v is float || v is decimal)
            {
                // float and decimal widen to double and print in round-trip form, e.g. 0.1f is
                // written as 0.10000000149011612.
                var d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    // JSON has no literal for NaN or infinities, so they throw ArgumentException
                    // instead of producing unreadable text.
                    throw new ArgumentException("JSON has no value for " + d);
                }
                sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (v is IConvertible && !(v is char))
            {
                // Integer types print in invariant culture, e.g. -42L as -42. char is excluded
                // here, so it falls through to the last branch and is written as a one-character
                // string.
                sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            else if (v is IDictionary)
            {
                // Dictionaries are tested before IEnumerable because they are enumerable too; each
                // key becomes a string, e.g. key 1 is written as "1".
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (v is IEnumerable)
            {
                // Any other enumerable, such as a List<object> or an array, becomes a JSON array
                // with each element written recursively.
                sb.Append('[');
                bool first = true;
                foreach (var e in (IEnumerable)v)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    Write(sb, e);
                }
                sb.Append(']');
            }
            else
            {
                // Objects that match no branch are written as the quoted text of ToString.
                WriteString(sb, v.ToString());
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>
        /// pos is the only mutable state. Each read method starts with pos on the first character
        /// of its token and leaves it just past that token, and errors report the position at which
        /// they were raised.
        /// </summary>
        class Reader
        {
            readonly string s;
            int pos;

            public Reader(string s)
            {
                this.s = s;
            }

            public bool End
            {
                get { return pos >= s.Length; }
            }

            public FormatException Error(string message)
            {
                return new FormatException(message + " at " + pos + " in JSON text");
            }

            public void SkipSpace()
            {
                while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                {
                    pos++;
                }
            }

            /// <summary>
            /// Throwing instead of returning a sentinel makes every truncated input end as an
            /// "Unexpected end" error.
            /// </summary>
            char Peek()
            {
                if (End)
                {
                    throw Error("Unexpected end");
                }
                return s[pos];
            }

            void Expect(string word)
            {
                // When fewer characters remain than the word holds, the comparison is unequal, so
                // "tru" at the end of the text throws.
                if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
                {
                    throw Error("Expected " + word);
                }
                pos += word.Length;
            }

            public object ReadValue()
            {
                // Callers skip whitespace before this, so c is the first character of the value.
                char c = Peek();
                switch (c)
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default:
                        // A value may begin only with '-' or a digit, so a leading '+' or '.'
                        // throws "Unexpected character".
                        if (c == '-' || char.IsDigit(c))
                        {
                            return ReadNumber();
                        }
                        throw Error("Unexpected character '" + c + "'");
                }
            }

            Dictionary<string, object> ReadObject()
            {
                var d = new Dictionary<string, object>();
                // Steps past '{'; an empty object returns at once, so the loop below always
                // expects a key.
                pos++;
                SkipSpace();
                if (Peek() == '}')
                {
                    pos++;
                    return d;
                }
                while (true)
                {
                    SkipSpace();
                    // A trailing comma, as in {"a":1,}, reaches '}' here and throws "Expected a
                    // key".
                    if (Peek() != '"')
                    {
                        throw Error("Expected a key");
                    }
                    var key = ReadString();
                    SkipSpace();
                    Expect(":");
                    SkipSpace();
                    // A repeated key keeps the later value, e.g. {"a":1,"a":2} gives a = 2.
                    d[key] = ReadValue();
                    SkipSpace();
                    var c = Peek();
                    // pos moves past the separator before the test, so a closing brace leaves it
                    // past the object; on a bad character it steps back so the error points at
                    // that character.
                    pos++;
                    if (c == '}')
                    {
                        return d;
                    }
                    if (c != ',')
                    {
                        pos--;
                        throw Error("Expected ',' or '}'");
                    }
                }
            }

            List<object> ReadArray()
            {
                var list = new List<object>();
                pos++;
                SkipSpace();
                if (Peek() == ']')
                {
                    pos++;
                    return list;
                }
                while (true)
                {
                    SkipSpace();
                    // A trailing comma, as in [1,], makes ReadValue meet ']' and throw "Unexpected
                    // character".
                    list.Add(ReadValue());
                    SkipSpace();
                    var c = Peek();
                    pos++;
                    if (c == ']')
                    {
                        return list;
                    }
                    if (c != ',')
                    {
                        pos--;
                        throw Error("Expected ',' or ']'");
                    }
                }
            }

            string ReadString()
            {
                var sb = new StringBuilder();
                // Steps past the opening quote. Unescaped characters, control characters included,
                // are kept as they are, and a missing closing quote ends in "Unexpected end".
                pos++;
                while (true)
                {
                    char c = Peek();
                    pos++;
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    char e = Peek();
                    pos++;
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Exactly four hex digits are read and give one UTF-16 char, so a
                            // surrogate pair written as two escapes is rebuilt from its two
                            // halves.
                            if (pos + 4 > s.Length)
                            {
                                throw Error("Short unicode escape");
                            }
                            int code;
                            if (!int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                throw Error("Bad unicode escape");
                            }
                            sb.Append((char)code);
                            pos += 4;
                            break;
                        default:
                            throw Error("Bad escape '\\" + e + "'");
                    }
                }
            }

            object ReadNumber()
            {
                int start = pos;
                bool integral = true;
                // The scan takes every digit, sign, '.', 'e' or 'E' and leaves validity to the
                // parses below, e.g. 1-2 is scanned whole and then fails both.
                while (pos < s.Length)
                {
                    char c = s[pos];
                    if (char.IsDigit(c) || c == '-' || c == '+')
                    {
                        pos++;
                    }
                    else if (c == '.' || c == 'e' || c == 'E')
                    {
                        integral = false;
                        pos++;
                    }
                    else
                    {
                        break;
                    }
                }
                var text = s.Substring(start, pos - start);
                long l;
                // Integral text becomes a long when it fits; 99999999999999999999 overflows and
                // falls through to double as 1E+20, and 1e3 becomes the double 1000.
                if (integral && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                {
                    return l;
                }
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d;
                }
                // pos is reset so the error reports where the number begins.
                pos = start;
                throw Error("Bad number '" + text + "'");
            }
        }
    }
}
