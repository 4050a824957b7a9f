/*
 * Maps CardEvolutionSounds keys to playable sounds for the AnimationSoundPlayer base. GetSound
 * returns the dictionary entry for a key, or logs an error and returns null when the key is not
 * registered.
 */
using System.Collections.Generic;
using Belretec.Common.Effect;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Card.Effect
{
    public class CardEvolutionSoundPlayer : AnimationSoundPlayer<CardEvolutionSounds>
    {
        private Dictionary<CardEvolutionSounds, ISoundPlayable> dict;

        private void Awake()
        {
            // The dictionary exists only after Awake, so GetSound must not run earlier.
            dict = new Dictionary<CardEvolutionSounds, ISoundPlayable>();
        }

        protected override ISoundPlayable GetSound(CardEvolutionSounds soundKey)
        {
            if (dict.ContainsKey(soundKey))
            {
                return dict[soundKey];
            }
            UnityEngine.Debug.LogError("sound path is not registered");
            return null;
        }
    }
}
