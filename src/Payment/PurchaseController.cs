/*
 * Provides a single PurchaseController that is created on first access, on a new GameObject made
 * for it.
 */
using UnityEngine;

using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Payment
{
    public class PurchaseController : PurchaseEventListnerAndroid
    {
        private static PurchaseController _instance;
        public static PurchaseController Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed component, so a new one is
                // created then.
                if(_instance == null)
                {
                    var obj = new GameObject ("PurchaseController");
                    _instance = obj.GetOrAddComponent<PurchaseController> ();
                }
                return _instance; 
            }
        }
    }
}
