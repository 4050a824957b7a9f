/*
 * Parses one "key = text" line of a localization file. Lines starting with "#" or "//" and lines
 * without "=" are rejected; otherwise both sides are trimmed and stored.
 */
using System;
using Elrezo.Extensions;


namespace Belretec.Common.Localization
{
    public class LocalizationData : ILocalizationData
    {
        public LocalizationData()
        {
        }

        public string Key { get; private set; }
        public string text { get; private set; }

        /// <summary>
        /// Returns false without touching Key or text, so a rejected line leaves earlier values in
        /// place.
        /// </summary>
        public bool Parse(string line)
        {
            if (line.StartsWith("#") || line.StartsWith("//"))
            {
                return false;
            }

            // Only the first "=" splits, so "a=b=c" gives key "a" and text "b=c".
            var index = line.IndexOf("=");
            if(index == -1)
            {
                return false;
            }

            Key = line.Substring(0, index).Trim();
            text = line.Substring(index + 1).Trim();

            return true;
        }

        public string ToLog()
        {
            return "LocalizationData:{0}={1}".Fmt(Key, text);
        }
    }
}
