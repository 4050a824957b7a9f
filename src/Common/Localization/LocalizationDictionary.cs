/*
 * Builds a key-to-text dictionary once, lazily, from the text resource named after the device's
 * system language, for example "Text/Japanese". LocalizationData parses each line. The result is
 * cached in a static field and shared by every caller, including CommonErrorMessage and
 * TextLocalize.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Common.Localization
{
    /// <summary>
    /// ローカライズした文言の辞書
    /// </summary>
    public static class LocalizationDictionary
    {
        /// <summary>
        /// Null until the first call; after that it is never rebuilt, even if the resource was
        /// missing.
        /// </summary>
        static Dictionary<string, string> localizeDictionary = null;

        /// <summary>
        /// /Resources/Text/以下に余分なTextは置かないように
        /// </summary>
        public static Dictionary<string, string> GetLocalizeDictionary()
        {
            if (localizeDictionary == null)
            {
                // Assigned before loading, so a missing resource leaves an empty dictionary that
                // is returned from then on.
                localizeDictionary = new Dictionary<string, string>();
                var systemLanguage = Application.systemLanguage.ToString();
                var path = "Text/" + systemLanguage;
                var textAsset = Resources.Load(path) as TextAsset;
                if (textAsset)
                {
                    // Splits only on '\n'; a trailing '\r' on a line is removed by the Trim calls
                    // in LocalizationData.Parse.
                    var lineResults = textAsset.text.Split('\n').ToList();
                    List<LocalizationData> localizationDataList = new List<LocalizationData>();
                    foreach (var lineResult in lineResults)
                    {
                        var data = new LocalizationData();
                        if (data.Parse(lineResult))
                        {
                            if (localizeDictionary.ContainsKey(data.Key))
                            {
                                // 重複する行は飛ばす
                                continue;
                            }
                            localizationDataList.Add(data);
                            localizeDictionary.Add(data.Key, data.text);
                        }
                    }
                }
            }

            return localizeDictionary;
        }
    }
}
