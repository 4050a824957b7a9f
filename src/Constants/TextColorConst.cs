/*
 * Maps each TextColorEnum value to a colour given as 0–255 RGB. Each ColorEx holds the same colour
 * as a Unity Color and as a "#RRGGBB" string, for code that needs either form.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Constants
{
    public static class TextColorConst
    {
        /// <summary>
        /// Indexing with an enum value that has no entry throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<TextColorEnum, ColorEx> ColorDictinoary = new Dictionary<TextColorEnum, ColorEx>
        {
            { TextColorEnum.NormalBlack,            new ColorEx(42, 33, 22) },
            { TextColorEnum.NormalWhite,            new ColorEx(255, 252, 244) },
            { TextColorEnum.HighlightingBlackBack,  new ColorEx(255, 81, 5) },
            { TextColorEnum.HighlightingWhiteBack,  new ColorEx(231, 71, 0) },
            { TextColorEnum.ParameterDown,          new ColorEx(236, 5, 78) },
            { TextColorEnum.ParameterUpBlackBack,   new ColorEx(9, 156, 251) },
            { TextColorEnum.ParameterUpWhiteBack,   new ColorEx(0, 95, 156) },
            { TextColorEnum.Recovery,               new ColorEx(8, 110, 0) },
            { TextColorEnum.Damage,                 new ColorEx(239, 31, 15) },
            { TextColorEnum.LightGreen,             new ColorEx(27, 215, 49) },
            { TextColorEnum.InPrexentBox,           new ColorEx(247, 190, 40) },
        };

        public class ColorEx
        {
            public ColorEx(byte r, byte g, byte b)
            {
                // Alpha is fixed at 255 (opaque). The Color32 converts implicitly to a Color with
                // 0–1 float channels.
                this.Color = new Color32(r, g, b, byte.MaxValue);
                // ToHtmlStringRGB omits alpha, so (255, 81, 5) becomes "#FF5105".
                this.Hexadecimal = "#" + ColorUtility.ToHtmlStringRGB(this.Color);
            }

            public Color Color { get; private set; }
            public string Hexadecimal { get; private set; }
        }
    }
}
