/*
 * Holds one row of a battle-event ranking: rank, user id and name, points, the user's cards, rate,
 * deck name and comment. It only carries data; nothing here sorts rows or checks that ranking
 * agrees with point.
 */
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleEventRankingUserInfo")]
    public class BattleEventRankingUserInfo : InfoBase
    {
        public int ranking;
        public long userId;
        public string userName;
        public int point;
        /// <summary>
        /// cards is a list of BattleHistoryCardInfo kept by reference; the parameterless
        /// constructor leaves it null.
        /// </summary>
        public List<BattleHistoryCardInfo> cards;
        public int rate;
        public string deckName;
        public string comment;

        public BattleEventRankingUserInfo()
        {
        }

        public BattleEventRankingUserInfo(int ranking, long userId, string userName, int point, List<BattleHistoryCardInfo> cards, int rate, string deckName, string comment)
        {
            this.ranking = ranking;
            this.userId = userId;
            this.userName = userName;
            this.point = point;
            this.cards = cards;
            this.rate = rate;
            this.deckName = deckName;
            this.comment = comment;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null string such as userName or comment leaves an empty value in the output rather
            // than throwing, because StringBuilder.Append ignores null.
            builder.Append("BattleEventRankingUserInfo")
                    .Append(" (")
                        .Append(" ranking: ").Append(ranking)
                        .Append(", userId: ").Append(userId)
                        .Append(", userName: ").Append(userName)
                        .Append(", point: ").Append(point)
                        .Append(", cards: ").Append(cards)
                        .Append(", rate: ").Append(rate)
                        .Append(", deckName: ").Append(deckName)
                        .Append(", comment: ").Append(comment)
                    .Append(")");
            return builder.ToString();
        }

    }
}
