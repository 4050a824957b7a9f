/*
 * Resolves CardCompositionSounds keys to playable sounds for the AnimationSoundPlayer base; a key
 * with no case logs an error and returns null.
 */
using Belretec.Common.Effect;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Card.Effect.Composition
{
    public class CardCompositionSoundPlayer : AnimationSoundPlayer<CardCompositionSounds>
    {
        protected override ISoundPlayable GetSound(CardCompositionSounds soundKey)
        {
            switch (soundKey)
            {
                default:
                    UnityEngine.Debug.LogError("sound path is not registered");
                    return null;
            }
        }
    }
}
