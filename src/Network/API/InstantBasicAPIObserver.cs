/*
 * Registers itself as the top override observer on start and withdraws on destroy, handing control
 * back to the previous override or the scene default; the null check allows for the controller
 * being destroyed first.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using Belretec.Common.UI;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Json;

namespace Belretec.Network.API
{
    /// <summary>
    /// インスタント基本APIObserver
    /// シーンをまたいでも使えるよ！
    /// </summary>
    public class InstantBasicAPIObserver : BasicAPIObserver
    {
        public InstantBasicAPIObserver()
        {
        }

        protected virtual void Start()
        {
            ErrorHandlingController.Instance.OverrideAPIObserver(this);
        }
        
        protected virtual void OnDestroy()
        {
            if (ErrorHandlingController.Instance != null)
            {
                ErrorHandlingController.Instance.RemoveAPIObserver(this);
            }
        }
    }
}
