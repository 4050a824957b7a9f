/*
 * Holds one snapshot of events, banners, effects, battle events, limited quests and limited
 * gachas, and answers which of them apply at a given moment. Events and banners are checked
 * against their own start and end dates, with both ends inclusive. Effects, limited quests and
 * limited gachas have no dates of their own: they count as available only when their eventId
 * matches an event that is in period. Battle events are reached through banners, and each banner
 * resolves its event from the shared AllEventsCache rather than from this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common.Enum;
using Belretec.Common;
using Belretec.Common.Cache;
using System.Linq;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network.API.Models
{
    [InfoType("AllEventInfo")]
    public class AllEventInfo : InfoBase
    {
        public List<EventInfo> events;
        public List<BannerInfo> banners;
        public List<EffectInfo> effects;
        public List<BattleEventInfo> battleEvents;
        public List<LimitedQuestInfo> limitedQuests;
        public List<LimitedGachaInfo> limitedGachas;


        public AllEventInfo()
        {
        }

        public AllEventInfo(List<EventInfo> events, List<BannerInfo> banners, List<EffectInfo> effects, List<BattleEventInfo> battleEvents, List<LimitedQuestInfo> limitedQuests, List<LimitedGachaInfo> limitedGachas)
        {
            this.events = events;
            this.banners = banners;
            this.effects = effects;
            this.battleEvents = battleEvents;
            this.limitedQuests = limitedQuests;
            this.limitedGachas = limitedGachas;
        }

        public override string ToString()
        {
            return "AllEventInfo ( events: " + events + ", banners: " + banners + ", effects: " + effects + ", battleEvents: " + battleEvents + ", limitedQuests: " + limitedQuests + ", limitedGachas: " + limitedGachas + ")";
        }

        // Get Available Events by date
        public List<EventInfo> AvailableEvents(DateTime nowDate)
        {
            // Keeps the events whose period covers nowDate; if every event has expired or the list
            // is empty, the result is an empty list, not null.
            return events.Where(ev => InPeriod(nowDate, ev)).ToList();
        }

        // Get Available Banners by date
        public List<BannerInfo> AvailableBanners(DateTime nowDate)
        {
            // Applies the same inclusive window as InPeriod to banner dates, so a banner whose
            // endDate equals nowDate is still returned.
            return banners.Where(bnr => bnr.startDate.CompareTo(nowDate) <= 0 && !(bnr.endDate.CompareTo(nowDate) < 0)).ToList();
        }

        // Get Available BattleEvents by date
        public List<EventInfo> AvailableBattleEvents(DateTime nowDate)
        {
            // Works from banners, not from the battleEvents field: it keeps BattleEvent banners,
            // looks up each one's event through BannerInfo.EventInfo, drops null lookups, then
            // rechecks the event's own period, so a live banner pointing at an expired event is
            // excluded.
            var banners = AvailableBanners(nowDate);
            return banners
                .FindAll(banner => banner.bannerType == (int)BannerType.BattleEvent)
                .ConvertAll(banner => banner.EventInfo)
                .FindAll(ev => ev != null && InPeriod(nowDate, ev));
        }

        // Get Available Effects
        public List<EffectInfo> AvailableEffects(DateTime nowDate)
        {
            // Get available events first
            var availables = AvailableEvents(nowDate);

            // An effect is kept when its eventId equals the id of any event found in the previous
            // step; effects with no matching live event are dropped.
            return effects.Where(info => Available(availables, info.eventId)).ToList();
        }

        // Get Current Effect
        public EffectInfo CurrentEffect(DateTime nowDate, EffectType effectType)
        {
            var effects = AvailableEffects(nowDate).FindAll(effect => effect.effectType == (int)effectType);

            if (effects.IsNullOrEmpty())
            {
                Debug.Log("Available Effects empty");
                return null;
            }

            // Among the effects of the requested type, the one with the highest priority is
            // returned.
            return effects.MaxBy(effect => effect.priority);
        }

        // Get Available LimitedQuests
        public List<LimitedQuestInfo> AvailableLimitedQuests(DateTime nowDate)
        {
            // Get available events first
            var availables = AvailableEvents(nowDate);

            return limitedQuests.Where(info => Available(availables, info.eventId)).ToList();
        }

        // Get Available LimitedGachas
        public List<LimitedGachaInfo> AvailableLimitedGachas(DateTime nowDate)
        {
            // Get available events first
            var availables = AvailableEvents(nowDate);

            return limitedGachas.Where(info => Available(availables, info.eventId)).ToList();
        }

        private bool InPeriod(DateTime nowDate, EventInfo ev)
        {
            // True when startDate <= nowDate <= endDate; for example, nowDate equal to endDate
            // passes, and one tick later fails.
            return ev.startDate.CompareTo(nowDate) <= 0 && !(ev.endDate.CompareTo(nowDate) < 0);
        }

        private bool Available(List<EventInfo> events, long eventId)
        {
            // Linear scan on each call, so each filter costs the number of items times the number
            // of available events.
            return events.Exists(ev => ev.id == eventId);
        }

    }
}
