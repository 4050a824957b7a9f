/*
 * Carries a result record keyed by platformItemId, with gem, paid and bonus counts under the same
 * names PaymentItemInfo uses, and a single addition flag. It is a plain data holder, set one field
 * at a time after the empty constructor or all together, and ToString lists every field.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PaymentResultInfo")]
    public class PaymentResultInfo : InfoBase
    {
        public string   platformItemId;
        public int      gem;
        public int      paid;
        public int      bonus;
        /// <summary>
        /// Only a flag; unlike PaymentItemInfo, this record holds no list of the additions
        /// themselves.
        /// </summary>
        public bool     addition;

        public PaymentResultInfo()
        {
        }

        public PaymentResultInfo(string   platformItemId,
                                 int      gem,
                                 int      paid,
                                 int      bonus,
                                 bool     addition)
        {
            this.platformItemId = platformItemId;
            this.gem = gem;
            this.paid = paid;
            this.bonus = bonus;
            this.addition = addition;
        }

        public override string ToString()
        {
            return "PaymentResultInfo ( " +
                       "platformItemId: " + this.platformItemId + ", " +
                       "gem: " + this.gem + ", " +
                       "paid: " + this.paid + ", " +
                       "bonus: " + this.bonus + ", " +
                       "addition: " + this.addition + ")";
        }
    }
}
