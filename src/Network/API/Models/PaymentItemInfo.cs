/*
 * Describes one purchasable shop entry: price, gem counts, the platform item id and a list of
 * PaymentAdditionInfo extras, plus client-side display state. IconImagePath, Name and Explanation
 * derive display text from these fields, each with a fallback. isEnable defaults to true until
 * code turns it off.
 */
using UnityEngine;
using System.Collections.Generic;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PaymentItemInfo")]
    public class PaymentItemInfo : InfoBase
    {
        public string               imagePath;
        public int                  price;
        public int                  gem;
        public int                  paid;
        public int                  bonus;
        public string               platformItemId;
        public List<PaymentAdditionInfo>  additions;

        public PaymentItemInfo()
        {
        }

        public PaymentItemInfo(string               imagePath,
                               int                  price,
                               int                  gem,
                               int                  paid,
                               int                  bonus,
                               string               platformItemId,
                               List<PaymentAdditionInfo>  additions)
        {
            this.imagePath = imagePath;
            this.price = price;
            this.gem = gem;
            this.paid = paid;
            this.bonus = bonus;
            this.platformItemId = platformItemId;
            // Keeps the caller's list reference as is, so later changes to that list are visible
            // through this record.
            this.additions = additions;
        }

        public override string ToString()
        {
            return "PaymentItemInfo ( " +
                       "imagePath: " + this.imagePath + ", " +
                       "price: " + this.price + ", " +
                       "gem: " + this.gem + ", " +
                       "paid: " + this.paid + ", " +
                       "bonus: " + this.bonus + ", " +
                       "platformItemId: " + this.platformItemId + ", " +
                       "additions: " + this.additions + ")";
        }

        /// <summary>
        /// The single placeholder appears twice, so imagePath fills both a folder name and a file
        /// name of the same value under Shop.
        /// </summary>
        static string iconImageDir = "Shop/{0}/{0}";
        public string IconImagePath                     { get { return iconImageDir.Fmt(imagePath); } }

        private string name;
        public  string Name {
            // Uses the assigned name when one is set; otherwise builds a label from gem with digit
            // grouping. Assigning null brings the generated label back.
            get { return this.name ?? "ジェム{0:#,0}個".Fmt(this.gem); }
            set { this.name = value; }
        }

        private string explanation;
        public  string Explanation {
            // Falls back to Name, which itself falls back to the gem label, so with neither set
            // both properties return the same text.
            get { return this.explanation ?? this.Name; }
            set { this.explanation = value; }
        }

        public bool isEnable = true;
    }
}
