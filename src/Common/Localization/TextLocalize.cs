/*
 * On Awake, replaces the text of a UI Text on the same GameObject with the localized string for
 * the serialized key, turning escaped "\n" into newlines.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo.Extensions;

namespace Belretec.Common.Localization
{
    /// <summary>
    /// 翻訳用データ
    /// </summary>
    public class TextLocalize : MonoBehaviour
    {
        [SerializeField] string key;

        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            var text = GetComponent<Text>();
            if (text)
            {
                var localize = LocalizationDictionary.GetLocalizeDictionary();
                var message = localize.GetValueOrDefault(key, null);
                // A missing key leaves the text set in the editor unchanged.
                if (message != null)
                {
                    text.text = message.Replace("\\n", "\n");
                }
            }
        }
    }
}
