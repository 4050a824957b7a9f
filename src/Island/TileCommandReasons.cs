/*
 * Collects zero or more TileCommandReason objects that explain why a tile command cannot run. An
 * empty collection means the command is enabled, and GetMessage joins the reason messages one per
 * line for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Island
{
    public class TileCommandReasons
    {
        public List<TileCommandReason> reasons = new List<TileCommandReason>();

        public TileCommandReasons()
        {
        }

        public TileCommandReasons(TileCommandReasonCode code)
        {
            Add(code);
        }

        public bool IsEnabled { get { return this.reasons.Empty(); } }

        public void Add(TileCommandReasonCode code)
        {
            this.reasons.Add(new TileCommandReason(code));
        }

        /// <summary>
        /// Appends the other collection's reason objects themselves, so afterwards both collections
        /// hold the same instances; merging an empty collection changes nothing.
        /// </summary>
        public void Add(TileCommandReasons reasons)
        {
            foreach (var reason in reasons.reasons)
            {
                this.reasons.Add(reason);
            }
        }

        public string GetMessage()
        {
            return this.GetMessage(this.reasons.Count);
        }

        public string GetMessage(int maxLineCount)
        {
            if (this.reasons.Empty())
            {
                return string.Empty;
            }
            // Aggregate without a seed throws on an empty sequence, which is why the emptiness
            // check above comes first. For example, reasons A, B and C with maxLineCount 2 give
            // "A\r\nB".
            return this.reasons.Take(maxLineCount).Select(reason => reason.Message)
                .Aggregate((acc, succ) => acc + "\r\n" + succ);
        }
    }
}
