/*
 * Turns an API error code into text for the user. GetMessage looks up "Error.<number>" in the
 * shared localization dictionary and restores escaped line breaks. If the key is missing or its
 * text is blank, it falls back to UnknownErrorMessage with the code number as a hint.
 * UnknownErrorMessage picks Japanese or English text by the system language.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Elrezo.Concurrent.Factory;
using Belretec.Network;
using Belretec.Tutorial;

namespace Belretec.Common.Localization
{
    public static class CommonErrorMessage
    {
        public static string GetMessage(Belretec.Network.ErrorCode errorCode)
        {
            var localizeDictionary = LocalizationDictionary.GetLocalizeDictionary();
            string message = null;
            // Keyed by the enum's integer value, so code 12 looks up "Error.12".
            var key = "Error.{0}".Fmt((int)errorCode);
            if (localizeDictionary.TryGetValue(key, out message))
            {
                if (!message.IsNullOrWhiteSpace())
                {
                    // Dictionary entries are single lines because the file is split on '\n', so
                    // line breaks are written as backslash-n and restored here.
                    return message.Replace("\\n", "\n");
                }
                return UnknownErrorMessage("エラー番号: {0}".Fmt((int)errorCode));
            }
            else
            {
                return UnknownErrorMessage("エラー番号: {0}".Fmt((int)errorCode));
            }
        }

        public static string UnknownErrorMessage(string hint = "")
        {
            // 備考
            var additionalInformation = !hint.IsNullOrEmpty() ? "\n{0}".Fmt(hint) : string.Empty;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Japanese: return "想定しないエラーが発生しました{0}".Fmt(additionalInformation);
                // Every language other than Japanese falls through to the English text.
                case SystemLanguage.English:
                default: return "An unknown error occured{0}".Fmt(additionalInformation);
            }
        }
    }
}
