/*
 * Defines a request carrying selfDeckId, tied to DeckResponseInfo. The field starts at 0, so the
 * empty constructor sends 0 unless the field is set afterwards.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("DeckRequestInfo")]
    public class DeckRequestInfo : RequestInfoBase<DeckResponseInfo>
    {
        public int      selfDeckId = 0;

        public DeckRequestInfo() {}

        public DeckRequestInfo(int      selfDeckId)
        {
            this.selfDeckId = selfDeckId;
        }

        public override string ToString()
        {
            return "DeckRequestInfo ( " +
                       "selfDeckId: " + this.selfDeckId + ")";
        }
    }
}
