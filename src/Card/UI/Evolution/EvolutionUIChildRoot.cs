/*
 * Base child root for the evolution UI whose ClickSelectStatusButton does nothing. Subclasses such
 * as EvolutionUINormalState override it to react when a status is selected.
 */
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Storage;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionUIChildRoot : CardUIPrefabChildRoot
    {
        /// <summary>
        /// ステータス選択
        /// </summary>
        public virtual void ClickSelectStatusButton(SelectingEvolutionStatus status)
        {
        }
    }
}
