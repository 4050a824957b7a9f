/*
 * Filters and checks the text users type for names, deck names and one-line comments.
 * SetInputValidation installs a per-keystroke filter on a Unity InputField that drops a character
 * by returning char 0. The three Validate methods run a whole string through
 * TextValidator.Instance checks in a fixed order. The first failing check sets errorMessage and
 * returns false, so later checks only see text that passed the earlier ones.
 */
using Belretec.Common;
using Belretec.Common.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.User
{
    public static class UserUtility
    {
        /// <summary>
        /// 名前、デッキ名用の入力制限設定
        /// </summary>
        public static void SetInputValidation(InputField inputField)
        {
            if (inputField == null) return;

            // Replaces any filter already set. Unity calls it with the current text, the insertion
            // index and the typed char, and a returned char 0 discards the keystroke.
            inputField.onValidateInput = delegate (string text, int pos, char ch)
            {
                //現在の文字列の入力しようとしてる文字の１つ前の文字
                char t1 = text.Length > 0 ? text[Mathf.Clamp(pos - 1, 0, text.Length - 1)] : ' ';
                //現在の文字列の入力しようとしてる位置の文字
                char t2 = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : '\n';

                //バイト数が制限を超えている場合
                if (inputField.characterLimit > 0 && StringUtils.LenB(text + ch) > inputField.characterLimit)
                {
                    // The length rule runs first, on the text with ch appended whatever the caret
                    // position. A characterLimit of zero or less turns it off.
                    return (char)0;
                }
                else if (char.IsLetterOrDigit(ch))
                {
                    return ch;
                }
                //アポストロフィ
                else if (ch == '\'')
                {
                    // At most one apostrophe in total, and never beside a space or another
                    // apostrophe. On empty text, t1 is ' ', so it is refused. Appending to "ab"
                    // gives pos 2; both indexes clamp to 1, t1 = t2 = 'b', and it is accepted.
                    if (t1 != ' ' && t1 != '\'' && t2 != '\'' && !text.Contains("'"))
                        return ch;
                    else
                        return (char)0;
                }
                else if (char.IsWhiteSpace(ch))
                {
                    // Whitespace needs a non-space, non-apostrophe char on both sides. On empty
                    // text, t1 is ' ', so it is refused, and a space typed right after a space is
                    // refused too.
                    if (!char.IsWhiteSpace(t1) && t1 != '\'' && !char.IsWhiteSpace(t2) && t2 != '\'')
                        return ch;
                    else
                        return (char)0;
                }
                //サロゲートペア（絵文字）は除外
                else if (char.IsSurrogate(ch))
                {
                    // Each half of a pair arrives as a separate char, and IsLetterOrDigit does not
                    // match surrogates, so both halves reach this branch.
                    return (char)0;
                }

                // Remaining punctuation and symbols are kept.
                return ch;
            };
        }

        /// <summary>
        /// ユーザー名のバリデーション
        /// </summary>
        public static bool ValidateUserName(string userName, out string errorMessage)
        {
            // Starts empty so that a true result always comes with an empty message.
            errorMessage = string.Empty;

            TextValidator v = TextValidator.Instance;

            //空判定
            if (!v.Validate(userName, v.EmptyValidation()))
            {
                errorMessage = "名前を入力してください";
                return false;
            }
            //空白判定
            if (!v.Validate(userName, v.TrimValidation()))
            {
                errorMessage = "名前の前後にスペースは使えません";
                return false;
            }
            //使用不可文字判定
            if (!v.Validate(userName, new List<TextValidator.Validation> {
                                v.PictgraphValidation(),
                                v.TagValidation() }))
            {
                errorMessage = "その名前は使用できません";
                return false;
            }
            //NGワード判定
            if (!v.Validate(userName, v.NGWordValidation()))
            {
                errorMessage = "NGワードが含まれています";
                return false;
            }
            //バイト数判定
            if (!v.Validate(userName, v.LengthByteValidation(3, 20)))
            {
                // Length is checked last, so a name that is both too long and contains an NG word
                // reports the NG word.
                errorMessage = "半角3〜20文字(全角2〜10文字)にしてください";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 一言コメント
        /// </summary>
        public static bool ValidateComment(string comment, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Comments skip the empty, trim and NG-word checks that user names get; only the
            // character and length rules apply.
            TextValidator v = TextValidator.Instance;

            //使用不可文字判定
            if (!v.Validate(comment, new List<TextValidator.Validation> {
                                v.PictgraphValidation(),
                                v.TagValidation() }))
            {
                errorMessage = "そのコメントは使用できません";
                return false;
            }

            //バイト数判定
            if (!v.Validate(comment,
                                v.LengthByteValidation(0, 30)))
            {
                errorMessage = "半角0〜30文字にしてください";
                return false;
            }

            return true;
        }

        /// <summary>
        /// デッキ名のバリデーション
        /// </summary>
        public static bool ValidateDeckName(string deckName, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Deck names likewise get only the character and length rules, with a lower byte bound
            // of 2 instead of the 3 used for user names.
            TextValidator v = TextValidator.Instance;

            //使用不可文字判定
            if (!v.Validate(deckName, new List<TextValidator.Validation> {
                                v.PictgraphValidation(),
                                v.TagValidation() }))
            {
                errorMessage = "そのデッキ名は使用できません";
                return false;
            }

            //バイト数判定
            if (!v.Validate(deckName, v.LengthByteValidation(2, 20)))
            {
                errorMessage = "半角2〜20文字にしてください";
                return false;
            }

            return true;
        }
    }
}
