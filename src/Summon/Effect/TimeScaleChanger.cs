/*
 * Sets Unity's global Time.timeScale, which affects all scaled time. ResetTimeScale restores
 * normal speed of 1.
 */
using UnityEngine;

namespace Belretec.Summon.Effect
{
    public class TimeScaleChanger : MonoBehaviour
    {
        public void ChangeTimeScale(float timeScale)
        {
            Time.timeScale = timeScale;
        }

        public void ResetTimeScale()
        {
            ChangeTimeScale(1F);
        }
    }
}
