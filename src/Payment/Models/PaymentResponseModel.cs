/*
 * Holds the user status, payment result and item list from a payment response. They can be passed
 * in directly or copied from one of three response types. UpdateCache writes the user's treasure
 * info into the local cache through IUserTreasureUpdatable.
 */
using System.Collections.Generic;

using UnityEngine;

using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;

namespace Belretec.Payment.Models
{
    public class PaymentResponseModel :IUserTreasureUpdatable
    {
        public UserStatusInfo userStatus;
        public PaymentResultInfo result;
        
        // staticitemの情報も付与する
        public List<PaymentItemInfo> items;

        public PaymentResponseModel(){}
        public PaymentResponseModel(UserStatusInfo userStatus, PaymentResultInfo result, List<PaymentItemInfo> items)
        {
            this.userStatus = userStatus;
            this.result = result;
            this.items = items;
        }

        /// <summary>
        /// Each constructor copies the three references as they are, without copying the list.
        /// </summary>
        public PaymentResponseModel(PaymentAppleVerifyResponseInfo info)
        {
            this.userStatus = info.userStatus;
            this.result = info.result;
            this.items = info.items;
        }

        public PaymentResponseModel(PaymentGoogleVerifyResponseInfo info)
        {
            this.userStatus = info.userStatus;
            this.result = info.result;
            this.items = info.items;
        }

        public PaymentResponseModel(PurchaseDirectlyResponseInfo info)
        {
            this.userStatus = info.userStatus;
            this.result = info.result;
            this.items = info.items;
        }

        public override string ToString()
        {
            // A List printed this way shows its type name, not the items.
            return "PaymentResponseModel ( userStatus: " + userStatus + ", result: " + result + ", items: " + items + ")";
        }

        public void UpdateCache()
        {
            // userStatus must be set before this call; the parameterless constructor leaves it
            // null.
            this.UpdateUserTreasureCache(this.userStatus.userTreasureInfo);
        }
    }
}
