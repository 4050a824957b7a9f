/*
 * Exposes an Accepted event, which OnAccepted raises with this component as sender and empty
 * arguments.
 */
using System;
using UnityEngine;

namespace Belretec.Battle.Formation
{
    /// <summary>
    /// 陣形を決定する.
    /// </summary>
    public class FormationAccept : MonoBehaviour
    {
        public event EventHandler Accepted;

        public void OnAccepted()
        {
            Accepted?.Invoke(this, EventArgs.Empty);
        }
    }

}
