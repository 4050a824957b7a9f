using System;
using System.Collections.Generic;
using System.Text;

namespace Elrezo.Util
{
    public static class StringUtil
    {
        /// <summary>
        /// Adds the parameters to the path as a query. They pair up as key, value; an odd trailing
        /// item is dropped. Keys and values are escaped.
        /// </summary>
        public static string MakeUrl(string path, params string[] getParams)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < getParams.Length - 1; i += 2)
            {
                pairs.Add(new KeyValuePair<string, string>(getParams[i], getParams[i + 1]));
            }
            return MakeUrl(path, pairs);
        }

        public static string MakeUrl(string path, IEnumerable<KeyValuePair<string, string>> getParams)
        {
            if (getParams == null)
            {
                return path;
            }
            var sb = new StringBuilder(path);
            var separator = path.IndexOf('?') >= 0 ? '&' : '?';
            foreach (var pair in getParams)
            {
                sb.Append(separator).Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
                separator = '&';
            }
            return sb.ToString();
        }
    }
}
