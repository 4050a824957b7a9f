/*
 * Configures the composition screen: its prefab path, title bar image, and bright and dark
 * background colours, with the user status UI hidden.
 */
using UnityEngine;

using Belretec.Home;
using Belretec.Common;

namespace Belretec.Card.UI.Composition
{
    public class CompositionUIParameter : CardUIParameter
    {
        public CompositionUIParameter ()
        {
        }

        protected override string UIPath       { get { return "Prefabs/Card/UI/CompositionUI"; } }
        public override bool ShowsUserStatusUI { get { return false; } }

        /// <summary>
        /// An alpha of 255 makes both background colours fully opaque.
        /// </summary>
        public override Color32 BrightBackgroundColor { get { return new Color32 (129, 124, 82, 255); } }
        public override Color32 DarkBackgroundColor   { get { return new Color32 (46, 39, 13, 255); } }

        public override string TitleImagePath  { get { return "Common/TitleBar/Composition"; } }
    }
}
