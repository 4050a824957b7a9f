/*
 * Abstract base for the Analytics record types; it adds no fields to InfoBase, and each subclass
 * overrides ToString without calling this one.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsInfo")]
    public abstract class AnalyticsInfo : InfoBase
    {
        public AnalyticsInfo()
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("AnalyticsInfo")
                    .Append(" (")
                    .Append(" )");
            return builder.ToString();
        }

    }
}
