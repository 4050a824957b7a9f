/*
 * Plain data model that places a limited quest in an event and in an area, group and stage chain
 * by id; values are stored unchecked.
 */
namespace Belretec.Network.API.Models
{
    [InfoType("LimitedQuestInfo")]
    public class LimitedQuestInfo : InfoBase
    {
        // Extended variable
        public long id;
        public long eventId;
        public long areaId;
        public long groupId;
        public long stageId;

        public LimitedQuestInfo()
        {
        }

        public LimitedQuestInfo(long id, long eventId, long areaId, long groupId, long stageId)
        {
            this.id = id;
            this.eventId = eventId;
            this.areaId = areaId;
            this.groupId = groupId;
            this.stageId = stageId;
        }

        /// <summary>
        /// Lists every field in declaration order, e.g. "LimitedQuestInfo ( id: 1, eventId: 2,
        /// areaId: 3, groupId: 4, stageId: 5)".
        /// </summary>
        public override string ToString()
        {
            return $"LimitedQuestInfo ( " +
                $"id: {id}, " +
                $"eventId: {eventId}, " +
                $"areaId: {areaId}, " +
                $"groupId: {groupId}, " +
                $"stageId: {stageId}"+
                ")";
        }
    }
}
