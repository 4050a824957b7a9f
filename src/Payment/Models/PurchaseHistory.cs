using Belretec.Common;
using Elrezo;

namespace Belretec.Payment.Models
{
    /// <summary>
    /// Local record of a purchase sent for server verification, stored with Elrezo keyed by id.
    /// </summary>
    public class PurchaseHistory
    {
        /// <summary>
        /// サーバーに送った PaymentVerifyRequestModel.receipt.Id の値が入る
        /// </summary>
        [Key(IsPrimary = true, AutoIncrement = true)]
        public long id;

        /// <summary>
        /// サーバーに送った PaymentVerifyRequestModel.receipt.TransactionId の値が入る
        /// </summary>
        public string identifier;
        public string itemId;

        public int state;

        public PurchaseHistory(long id, string identifier, string itemId, int state)
        {
            this.id = id;
            this.identifier = identifier;
            this.itemId = itemId;
            this.state = state;
        }

        /// <summary>
        /// Defaults use empty strings rather than null, so the fields are always set.
        /// </summary>
        public PurchaseHistory()
        {
            this.id = 0;
            this.identifier = string.Empty;
            this.itemId = string.Empty;
            this.state = 0;
        }
    }
}
