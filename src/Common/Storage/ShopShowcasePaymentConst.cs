/*
 * Exposes the payment showcase ids as a sequence, which yields only Gem, value 0.
 */
using System.Collections.Generic;

namespace Belretec.Common.Storage
{
    public class ShopShowcasePaymentConst
    {

        public const int Gem = 0;

        public static IEnumerable<int> PaymentShowcaseIdEnumerable()
        {
            yield return Gem;
        }
    }
}
