/*
 * Lets coroutines wait until some caller reports that instantiation is done. ComplateInstantiate
 * sets a private flag, and WaitInstantiate yields one frame at a time until the flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Elrezo;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Home;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.Resource;
using Belretec.Operation;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Enum;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.Cache;

namespace Belretec.MyPage
{
    public class MyPageUICanvasBase : UICanvasBehaviour
    {
        /// <summary>
        /// Only ever set to true in this class, so once set, every later wait ends at once.
        /// </summary>
        private bool isInstantiated;

        public void ComplateInstantiate()
        {
            isInstantiated = true;
        }

        /// <summary>
        /// Yielding null waits one frame per check, so if ComplateInstantiate is never called, the
        /// coroutine never finishes.
        /// </summary>
        public IEnumerator WaitInstantiate()
        {
            while (!isInstantiated)
            {
                yield return null;
            }
        }
    }
}
