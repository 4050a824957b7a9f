/*
 * Limits screen auto-rotation to the two landscape orientations when the component starts, so the
 * device can flip between landscape left and right but never enters portrait.
 */
using UnityEngine;

namespace Belretec.Settings
{
    public class DisplayRotation : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            SetEnableAutoRotate();
        }

        public void SetEnableAutoRotate()
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
        }
    }
}
