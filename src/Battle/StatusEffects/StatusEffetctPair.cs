using System;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// One row of StatusEffectMapping: a status icon and the sprite the captain detail shows for
    /// it.
    /// </summary>
    [Serializable]
    public class StatusEffetctPair
    {
        public Sprite icon;
        public Sprite detail;
    }
}
