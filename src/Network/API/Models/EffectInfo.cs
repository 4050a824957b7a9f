/*
 * Describes a visual effect attached to an event: its id, the event id, an effect type, a priority
 * and an image path. AssetBundlePath turns the type and image path into an asset bundle path.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("EffectInfo")]
    public class EffectInfo : InfoBase
    {
        public long id;
        public long eventId;
        public int effectType;
        public int priority;
        public string imagePath;

        public EffectInfo() {}

        public EffectInfo(
            long id,
            long eventId,
            int effectType,
            int priority,
            string imagePath
        ){
            this.id = id;
            this.eventId = eventId;
            this.effectType = effectType;
            this.priority = priority;
            this.imagePath = imagePath;

        }

        public override string ToString()
        {
            return "EffectInfo ( "
                + "id: " + id + ", "
                + "eventId: " + eventId + ", "
                + "effectType: " + effectType + ", "
                + "priority: " + priority + ", "
                + "imagePath: " + imagePath + ")";
        }

        public string AssetBundlePath
        {
            get
            {
                // Types 1 and 2 each have their own folder, while 3 and 4 share the Summon folder.
                // imagePath fills the {0} slot, so type 4 with imagePath x gives Event/Summon/x.
                // Any other type yields an empty string.
                switch(effectType)
                {
                    case 1:
                        return "Event/Effect/{0}".Fmt(imagePath);
                    case 2:
                        return "Event/BattleReward/{0}".Fmt(imagePath);
                    case 3:
                    case 4:
                        return "Event/Summon/{0}".Fmt(imagePath);
                    default:
                        // do not use effects
                        return string.Empty;
                }
            }
        }
    }
}
