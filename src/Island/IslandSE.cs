/*
 * Base component that asks IslandSoundRoot to play one sound on Start, with each subclass naming
 * that sound through SEPath.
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
    public abstract class IslandSE : MonoBehaviour
    {
        protected abstract ISoundPlayable SEPath { get; }

        void Start()
        {
            IslandSoundRoot.Instance.PlaySELoadASync(SEPath);
            // Only this component is removed, not its game object, so each added component
            // requests its sound once.
            Destroy(this);
        }
    }
}
