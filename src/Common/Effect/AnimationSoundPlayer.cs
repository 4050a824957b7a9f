using System;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Common.Effect
{
    /// <summary>
    /// Plays the sounds of an effect from its animation: an animation event names the sound key,
    /// and the subclass maps each key to its sound.
    /// </summary>
    public abstract class AnimationSoundPlayer<TKey> : MonoBehaviour where TKey : struct
    {
        protected abstract ISoundPlayable GetSound(TKey soundKey);

        public void Play(TKey soundKey)
        {
            var sound = GetSound(soundKey);
            if (sound != null)
            {
                sound.Play();
            }
        }

        /// <summary>
        /// The animation event: the name of a sound key.
        /// </summary>
        public void PlaySound(string soundKeyName)
        {
            TKey soundKey;
            if (!System.Enum.TryParse(soundKeyName, out soundKey))
            {
                Debug.LogError("unknown sound key: " + soundKeyName);
                return;
            }
            Play(soundKey);
        }
    }
}
