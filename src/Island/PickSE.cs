/*
 * Supplies the pick sound to IslandSE, which requests playback through IslandSoundRoot on Start
 * and then removes this component from its object.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Numerics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Island
{
    public class PickSE : IslandSE
    {
        protected override ISoundPlayable SEPath => IslandConstants.PickSE;
    }
}
