/*
 * Builds reusable string checks as Validation delegates, which callers apply one at a time or as a
 * list through Validate. A single shared instance owns two compiled patterns: one for
 * pictograph-related code units, one for markup-like tags. The length, pictograph, tag and
 * word-list rules are built as new closures on each call. The empty and trim rules are created
 * once and reused. The word-list rule fetches its list from NGWordStorage when it is built, not
 * each time it runs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Belretec.Common.Storage;
using System.Linq;
using Belretec.Common.Utils;

namespace Belretec.Common
{
    public class TextValidator
    {
        public delegate bool Validation(string str);

        private readonly Regex regexPictgraph;
        private readonly Regex regexTag;
        private static TextValidator.Validation cachedEmptyValidation;
        private static TextValidator.Validation cachedTrimValidation;

        private TextValidator() {
            // Matches any UTF-16 surrogate half, so any character outside the Basic Multilingual
            // Plane, plus U+20E3 (combining enclosing keycap) and U+FE0F (variation selector-16).
            this.regexPictgraph = new Regex("[\\p{IsHighSurrogates}\\p{IsLowSurrogates}\\u20E3\\uFE0F]");
            // First branch: '<', then one or more of letters, digits, space, / = # ! % + - or a
            // quoted run, then '>'. Second branch: an HTML comment. For example "<br/>" matches,
            // while "1<2" has no closing '>' and does not.
            this.regexTag = new Regex("<([0-9a-zA-Z /=#!%\\x2b\\x2d]|\\x22.*\\x22|\\x27.*\\x27)+>|<!\\x2d\\x2d.*\\x2d\\x2d>");
        }

        private static TextValidator instance = new TextValidator();
        public static TextValidator Instance {
            get {
                return instance;
            }
        }

        public bool Validate(string str, Validation rule)
        {
            return rule(str);
        }

        public bool Validate(string str, List<Validation> rules)
        {
            // Iterates a copy, so a rule that edits the list does not break the loop. An empty
            // list passes. The first failing rule stops evaluation, so later rules are skipped.
            foreach (Validation v in rules.ToArray())
            {
                if (!v(str))
                {
                    return false;
                }
            }
            return true;
        }

        public Validation LengthValidation(int max)
        {
            return str => str.Length <= max;
        }

        public Validation LengthValidation(int min, int max)
        {
            return str => str.Length >= min && str.Length <= max;
        }

        public Validation LengthByteValidation(int max)
        {
            // Compares against StringUtils.LenB's count rather than the number of UTF-16 chars.
            return str => StringUtils.LenB(str) <= max;
        }

        public Validation LengthByteValidation(int min, int max)
        {
            return str => StringUtils.LenB(str) >= min && StringUtils.LenB(str) <= max;
        }

        public Validation LengthSurrogateValidation(int max)
        {
            // Counts text elements, so "e" plus a combining acute accent (two chars) counts as 1,
            // and a surrogate pair counts as 1.
            return str => this.GetLengthInTextElements(str) <= max;
        }

        public Validation LengthSurrogateValidation(int min, int max)
        {
            return str => this.GetLengthInTextElements(str) >= min && this.GetLengthInTextElements(str) <= max;
        }

        public Validation EmptyValidation()
        {
            // Built on first call and then returned as the same delegate every time.
            // Whitespace-only input fails.
            return TextValidator.cachedEmptyValidation ?? (TextValidator.cachedEmptyValidation = (str => !StringExtension.IsNullOrWhiteSpace(str)));
        }

        public Validation TrimValidation()
        {
            // Fails when the string has leading or trailing whitespace, e.g. " a" or "a\n". Inner
            // spaces are allowed.
            return TextValidator.cachedTrimValidation ?? (TextValidator.cachedTrimValidation = (str => str == str.Trim()));
        }

        public Validation PictgraphValidation()
        {
            return str => !this.regexPictgraph.IsMatch(str);
        }

        public Validation TagValidation()
        {
            return str => !this.regexTag.IsMatch(str);
        }

        public Validation NGWordValidation()
        {
            var ngwordList = NGWordStorage.Instance.GetAll();
            // Uses case-sensitive ordinal Contains. An empty word list lets every string pass.
            return str => ngwordList.All(ngword => !str.Contains(ngword.word));
        }

        private int GetLengthInTextElements(string textData)
        {
            int[] textElements = System.Globalization.StringInfo.ParseCombiningCharacters(textData);
            return textElements.Length;
        }
    }
}
