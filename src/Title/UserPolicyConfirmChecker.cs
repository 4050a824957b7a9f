/*
 * Reads the user-policy acceptance flag from stored application data, passes it to the callback
 * synchronously, then yields once so callers can run it as a coroutine step.
 */
using System;
using System.Collections;
using Belretec.Common.Storage.Local;
using UnityEngine;

namespace Belretec.Title
{
    public class UserPolicyConfirmChecker : MonoBehaviour
    {
        public IEnumerator Check(Action<bool> onCheck)
        {
            var userPolicyData = ApplicationStorage.Instance.GetOrAddDataById((long)LocalStorageIdEnum.ApplicationData);
            onCheck.SafeCall(userPolicyData.isUserPolicyAccepted);
            
            yield return null;
        }
    }
}
