/*
 * Maps a rate to a league and derives progress figures from league bounds. GetLeague asks the
 * database for the row with the highest lowerBoundRate not above the rate. The other methods treat
 * id plus or minus one as the neighbouring league, so ids must follow bound order. Missing rows
 * fall back to 0 or false.
 */
namespace Belretec.Common.Storage
{
    public class LeagueStorage : BaseStorage<LeagueStorage, LeagueData>
    {
        public int GetLeague(int rate)
        {
            var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database;
            //STEP1:一致するstepに変更
            var dataTable = db.Database.ExecuteQuery2("SELECT * , MAX(lowerBoundRate) FROM LeagueData WHERE lowerBoundRate <= '" + rate + "'");
            // Falls back to league 1 when the result has no rows.
            var step = dataTable.Rows.Count > 0 ? dataTable.Rows[0].GetAsInt("id") : 1;

            return step;
        }

        public Elrezo.Option<LeagueData> GetLeagueDataOpt(int rate)
        {
            var league = GetLeague(rate);
            return GetDataById(league);
        }

        public int GetMaxNextRate(int rate, int step = 1)
        {
            var league = GetLeague(rate);
            var data = GetDataById(league + step);

            // Bounds of 10 and 20 for this league and the next give 9; without a next league the
            // result is 30 minus the current bound.
            return data.Match(
                            some: next => GetDataById(league)
                                    .Map(current => next.lowerBoundRate - current.lowerBoundRate - 1),
                            none: () => GetDataById(league).Map(current => 30 - current.lowerBoundRate)
                         )
                         .GetOrElse(0);
        }

        public int GetRateInCurrentLeague(int rate)
        {
            var league = GetLeague(rate);

            // Caps the rate at 30: rate 35 in a league starting at 25 gives 5.
            return GetDataById(league)
                .Map(current => System.Math.Min(30, rate) - current.lowerBoundRate)
                .GetOrElse(0);
        }

        public int GetRateWithLeague(int league, int rate)
        {
            return GetDataById(league)
                .Map(current => System.Math.Min(30, rate) - current.lowerBoundRate)
                .GetOrElse(0);
        }

        public bool IsLikelyPromotion(int rate)
        {
            var league = GetLeague(rate);

            // True when one more point reaches the next bound, e.g. rate 19 with a next bound of
            // 20.
            return GetDataById(league + 1)
                .Map(next => next.lowerBoundRate <= rate + 1).GetOrElse(false);
        }

        public bool IsLikelyDemotion(int rate)
        {
            var league = GetLeague(rate);

            // Needs a non-beginner league below this one and no rate above the current bound.
            return GetDataById(league - 1).Map(next => !next.isBeginner)
                                        .GetOrElse(false) &&
                    !(GetRateInCurrentLeague(rate) > 0);
        }
    }
}
