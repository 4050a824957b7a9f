/*
 * Turns the raw per-battle records held by a DataCollector into a statistics snapshot keyed by
 * small PlayerKey and CaptainKey objects instead of live Player and Captain instances. Create
 * walks each collector list once, groups its entries per player or per captain, and appends them
 * in the collector's order. Two local maps are shared by every section of Create through
 * GetPlayerKey and GetCaptainKey. They hand out one key object per Player or Captain, so a captain
 * found in decks, attacks and charge attempts lands under the same dictionary entry everywhere.
 * Each nested struct stores one event together with the turn it happened on.
 */
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Common.Storage;

namespace Belretec.Battle.BalanceTest {
    public class BattleStatistic {
        /// <summary>
        /// Each player's captains, in the order the collector lists them; collector entries that
        /// resolve to the same PlayerKey are merged into one list.
        /// </summary>
        public Dictionary<PlayerKey, List<CaptainKey>> decks;

        public BattlePlayerStatus result;

        /// <summary>
        /// Copied straight from Create's argument, not counted from the collected events.
        /// </summary>
        public int turnCount;
        public List<OneComboCount> comboCounts;

        public Dictionary<PlayerKey, List<OneColorsAlive>> colorsAlive;

        public Dictionary<CaptainKey, List<OneAttack>> attacks;

        /// <summary>
        /// Turn on which each captain died, with one value per captain.
        /// </summary>
        public Dictionary<CaptainKey, int> captainDeaths;

        public Dictionary<PlayerKey, List<OnePush>> pushes;

        public Dictionary<CaptainKey, List<OneChargeAttempt>> chargeAttempts;

        public Dictionary<CaptainKey, List<OneSkillActivation>> skillActivations;



        /// <summary>
        /// Snapshot of a captain's card data and experience. It defines no Equals or GetHashCode,
        /// so dictionaries keyed by it compare by reference: two captains with the same card and
        /// exp get separate keys unless GetCaptainKey hands out the cached one for the same
        /// Captain.
        /// </summary>
        public class CaptainKey {
            public CardData cardData;
            public long exp;

            public CaptainKey(CardData cardData, long exp) {
                this.cardData = cardData;
                this.exp = exp;
            }

            /// <summary>
            /// Reads the id through cardData, so it throws NullReferenceException when cardData is
            /// null.
            /// </summary>
            public long id {
                get {
                    return this.cardData.id;
                }
            }

            /// <summary>
            /// The exp value is read once here, so later changes to the Captain's Exp do not reach
            /// the key.
            /// </summary>
            public static CaptainKey Create(Captain captain) {
                CaptainKey ret = new CaptainKey(captain.CardData, captain.Exp);
                return ret;
            }
        }
        /// <summary>
        /// Like CaptainKey, compares by reference, so equal names coming from different Player
        /// objects still produce separate keys.
        /// </summary>
        public class PlayerKey {
            public string playerName;

            public PlayerKey(string playerName) {
                this.playerName = playerName;
            }

            public static PlayerKey Create(Player player) {
                PlayerKey ret = new PlayerKey(player.PlayerName);
                return ret;
            }
        }
        /// <summary>
        /// 攻撃したキャラが攻撃する・1人が攻撃すれば1ターン経過する
        /// </summary>
        public struct OneAttack {
            /// <summary>
            /// キャラクターの最前線からの距離
            /// </summary>
            public int attackerDistanceFromFront;
            /// <summary>
            /// One distance per struck unit; the two count properties below are just the sizes of
            /// these lists. The lists are stored by reference, not copied.
            /// </summary>
            public List<int> struckCaptainsDistances;
            public List<int> struckSoldiersDistances;

            public int turn;

            public OneAttack(
                int turn,
                int attackerDistanceFromFront,
                List<int> struckCaptainsDistances,
                List<int> struckSoldiersDistances
            ) {
                this.turn = turn;
                this.attackerDistanceFromFront = attackerDistanceFromFront;
                this.struckCaptainsDistances = struckCaptainsDistances;
                this.struckSoldiersDistances = struckSoldiersDistances;
            }

            /// <summary>
            /// Throws NullReferenceException on a default-constructed OneAttack, whose lists are
            /// null.
            /// </summary>
            public int StruckCaptainsCount {
                get {
                    return this.struckCaptainsDistances.Count;
                }
            }

            public int StruckSoldiersCount {
                get {
                    return this.struckSoldiersDistances.Count;
                }
            }
        }
        /// <summary>
        /// 連鎖が発生した。
        /// 連鎖数が1でも、色が1以上つながったらカウントに入る
        /// </summary>
        public struct OneComboCount {

            public int turn;

            /// <summary>
            /// 連続した色の数
            /// </summary>
            public int comboCount;
            /// <summary>
            /// 色の数（重複可）
            /// </summary>
            public int colorCount;

            public OneComboCount(
                int turn,
                int comboCount,
                int colorCount
            ) {
                this.turn = turn;
                this.comboCount = comboCount;
                this.colorCount = colorCount;
            }
        }

        public struct OneColorsAlive {

            public int turn;

            public int colorsAlive;

            public OneColorsAlive(
                int turn,
                int colorsAlive
            ) {
                this.turn = turn;
                this.colorsAlive = colorsAlive;
            }
        }
        /// <summary>
        /// プッシュされた
        /// </summary>
        public struct OnePush {

            public int turn;

            public OnePush(int turn) {
                this.turn = turn;
            }
        }
        /// <summary>
        /// チャージが試みられた
        /// </summary>
        public struct OneChargeAttempt {

            public int turn;

            /// <summary>
            /// 要求数
            /// </summary>
            public int amount;
            /// <summary>
            /// 満たされた状態だったときには true
            /// </summary>
            public bool successful;

            public OneChargeAttempt(int turn, int amount, bool successful) {
                this.turn = turn;
                this.amount = amount;
                this.successful = successful;
            }
        }

        public struct OneSkillActivation {
            public int turn;
            public OneSkillActivation(int turn) {
                this.turn = turn;
            }
        }


        /// <summary>
        /// result and turnCount are stored as given, and every other field is filled from the
        /// matching collector list. A dictionary only gets a key for a player or captain that has
        /// records, so a captain who never charged has no chargeAttempts entry at all rather than
        /// an empty list.
        /// </summary>
        public static BattleStatistic Create(DataCollector dataCollector, BattlePlayerStatus result, int turnCount) {
            // Shared by all sections below so that each Player or Captain maps to exactly one key
            // object. Without them, the reference-equality keys would split one captain's records
            // across several dictionary entries.
            var captainKeyMap = new Dictionary<Captain, CaptainKey>();
            var playerKeyMap = new Dictionary<Player, PlayerKey>();
            var ret = new BattleStatistic();
            ret.decks = new Dictionary<PlayerKey, List<CaptainKey>>();
            foreach (var pair in dataCollector.Decks) {
                Player player = pair.Key;
                PlayerKey playerKey = GetPlayerKey(player, playerKeyMap);
                List<CaptainKey> deck;
                // Reuse the existing list when a later entry resolves to the same PlayerKey.
                if (!ret.decks.TryGetValue(playerKey, out deck)) {
                    deck = new List<CaptainKey>();
                    ret.decks.Add(playerKey, deck);
                }
                foreach (Captain captain in pair.Value) {
                    CaptainKey captainKey = GetCaptainKey(captain, captainKeyMap);
                    deck.Add(captainKey);
                }
            }
            ret.result = result;
            ret.turnCount = turnCount;
            ret.comboCounts = new List<OneComboCount>();
            // Combo counts are not tied to a player, so they stay one flat list in collector
            // order.
            foreach (var src in dataCollector.comboCounts) {
                ret.comboCounts.Add(new OneComboCount(src.turn, src.comboCount, src.colorCount));
            }
            ret.colorsAlive = new Dictionary<PlayerKey, List<OneColorsAlive>>();
            foreach (var src in dataCollector.colorsAlive) {
                PlayerKey playerKey = GetPlayerKey(src.player, playerKeyMap);
                List<OneColorsAlive> colorsAlive;
                if (!ret.colorsAlive.TryGetValue(playerKey, out colorsAlive)) {
                    colorsAlive = new List<OneColorsAlive>();
                    ret.colorsAlive.Add(playerKey, colorsAlive);
                }
                colorsAlive.Add(new OneColorsAlive(src.turn, src.colorsAlive));
            }
            ret.attacks = new Dictionary<CaptainKey, List<OneAttack>>();
            foreach (var src in dataCollector.attacks) {
                CaptainKey captainKey = GetCaptainKey(src.captain, captainKeyMap);

                List<OneAttack> attacks;
                if (!ret.attacks.TryGetValue(captainKey, out attacks)) {
                    attacks = new List<OneAttack>();
                    ret.attacks.Add(captainKey, attacks);
                }
                // Example: if captain A attacks on turns 3 and 7, attacks[keyA] holds two entries,
                // turn 3 and then turn 7.
                attacks.Add(new OneAttack(src.turn, src.attackerDistanceFromFront, src.struckCaptainsDistances, src.struckSoldiersDistances));
            }
            ret.captainDeaths = new Dictionary<CaptainKey, int>();
            foreach (var src in dataCollector.captainDeaths) {
                CaptainKey captainKey = GetCaptainKey(src.captain, captainKeyMap);
                // Uses Add, so a captain listed twice in captainDeaths makes this throw
                // ArgumentException. The stored value is the turn of death.
                ret.captainDeaths.Add(captainKey, src.turn);
            }
            ret.pushes = new Dictionary<PlayerKey, List<OnePush>>();
            foreach (var src in dataCollector.pushes) {
                // Pushes are grouped under the pushing player, not the pushed one.
                PlayerKey playerKey = GetPlayerKey(src.pusher, playerKeyMap);
                List<OnePush> pushes;
                if (!ret.pushes.TryGetValue(playerKey, out pushes)) {
                    pushes = new List<OnePush>();
                    ret.pushes.Add(playerKey, pushes);
                }
                pushes.Add(new OnePush(src.turn));
            }
            ret.chargeAttempts = new Dictionary<CaptainKey, List<OneChargeAttempt>>();
            foreach (var src in dataCollector.chargeAttempts) {
                CaptainKey captainKey = GetCaptainKey(src.captain, captainKeyMap);
                List<OneChargeAttempt> chargeAttempts;
                if (!ret.chargeAttempts.TryGetValue(captainKey, out chargeAttempts)) {
                    chargeAttempts = new List<OneChargeAttempt>();
                    ret.chargeAttempts.Add(captainKey, chargeAttempts);
                }
                chargeAttempts.Add(new OneChargeAttempt(src.turn, src.amount, src.successful));
            }
            ret.skillActivations = new Dictionary<CaptainKey, List<OneSkillActivation>>();
            foreach (var src in dataCollector.skillActivations) {
                CaptainKey captainKey = GetCaptainKey(src.captain, captainKeyMap);
                List<OneSkillActivation> skillActivations;
                if (!ret.skillActivations.TryGetValue(captainKey, out skillActivations)) {
                    skillActivations = new List<OneSkillActivation>();
                    ret.skillActivations.Add(captainKey, skillActivations);
                }
                skillActivations.Add(new OneSkillActivation(src.turn));
            }
            return ret;
        }
        /// <summary>
        /// Returns the cached key for this captain, creating and caching it the first time. The
        /// lookup relies on Captain's own equality.
        /// </summary>
        static CaptainKey GetCaptainKey(Captain captain, Dictionary<Captain, CaptainKey> dict) {
            CaptainKey captainKey;
            if (!dict.TryGetValue(captain, out captainKey)) {
                captainKey = CaptainKey.Create(captain);
                dict.Add(captain, captainKey);
            }
            return captainKey;
        }
        /// <summary>
        /// Same caching as GetCaptainKey, applied to players.
        /// </summary>
        static PlayerKey GetPlayerKey(Player player, Dictionary<Player, PlayerKey> dict) {
            PlayerKey playerKey;
            if (!dict.TryGetValue(player, out playerKey)) {
                playerKey = PlayerKey.Create(player);
                dict.Add(player, playerKey);
            }
            return playerKey;
        }
    }
}
