using UnityEngine;

namespace Belretec.Battle
{
    public static class TouchUtil
    {
        /// <summary>
        /// The screen position of the first touch, or null when nothing touches the screen.
        /// </summary>
        public static Vector2? GetFirstTouch()
        {
            var touches = Input.touches;
            if (touches.Length > 0)
                return touches[0].position;
            return null;
        }
    }
}
