/*
 * Scene arguments for entering a battle. The abstract base holds the deck, side, opponent and
 * timing data shared by all modes. Each subclass adds what its mode needs: single and tutorial add
 * status and stage ids, and multi adds a battle id, the opponent's rate and a random seed.
 */
using Belretec.Common;
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Common.Enum;
using static Belretec.Battle.Square;

namespace Belretec.Battle
{
    public abstract class BattleSceneArgument
    {
        public BattleType battleType;
        public DeckInfo selfDeck;
        public bool decideButtonEnabled;
        public bool playerIsLeft;
        public string opponentName;
        public List<BattleCaptainInfo> opponentCaptainInfos;
        /// <summary>
        /// Opponent's starting square for each unit color.
        /// </summary>
        public Dictionary<UnitColor, SquareLoc> opponentInitPlacements;
        public long aiParameterId;
        public int turnTime;
    }

    public class BattleSceneArgumentSingle : BattleSceneArgument
    {
        public long statusId;
        public long stageId;
    }

    public class BattleSceneArgumentMulti : BattleSceneArgument
    {
        public long battleId;
        public int opponentRate;
        public int randomSeed;
    }

    public class BattleSceneArgumentTutorial : BattleSceneArgument
    {
        public string selfName;
        public FirstCaptain firstCaptain;
        public long statusId;
        public long stageId;
    }
}
