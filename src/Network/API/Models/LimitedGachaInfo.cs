/*
 * Plain data model linking a limited gacha's own id to an event id and a gacha family id, with no
 * logic beyond construction and ToString.
 */
namespace Belretec.Network.API.Models
{
    [InfoType("LimitedGachaInfo")]
    public class LimitedGachaInfo : InfoBase
    {
        // Extended variable
        public long id;
        public long eventId;
        public long gachaFamilyId;

        public LimitedGachaInfo()
        {
        }

        /// <summary>
        /// Values are stored as given, with no checks.
        /// </summary>
        public LimitedGachaInfo(long id, long eventId, long gachaFamilyId)
        {
            this.id = id;
            this.eventId = eventId;
            this.gachaFamilyId = gachaFamilyId;
        }

        public override string ToString()
        {
            return $"LimitedGachaInfo ( " +
                $"id: {id}, " +
                $"eventId: {eventId}, " +
                $"gachaFamilyId: {gachaFamilyId}"+
                ")";
        }
    }
}
