/*
 * Declares the game's background-music entries as ISoundPlayable objects made by SoundInfo.BGM
 * from a resource path and a name. Related tracks are grouped into arrays for battle and
 * battle-result use.
 */
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Constants
{
    [CriWareSoundConstant]
    public static class BGMConst {
        public static readonly ISoundPlayable BattleNormal = SoundInfo.BGM("Download/BGM/BattleNormalBGM", "BattleNormalBGM");
        public static readonly ISoundPlayable BattleRank = SoundInfo.BGM("Download/BGM/BattleRankBGM", "BattleRankBGM");
        public static readonly ISoundPlayable BattleBoss = SoundInfo.BGM("Download/BGM/BattleBossBGM", "BattleBossBGM");
        /// <summary>
        /// Static readonly fields initialize in textual order. These arrays must stay below the
        /// fields they list, or they would capture nulls.
        /// </summary>
        public static readonly ISoundPlayable[] BattleBGMs = new[] { BattleNormal, BattleRank, BattleBoss };

        public static readonly ISoundPlayable BattleResultWin = SoundInfo.BGM("Download/BGM/WinBGM", "WinBGM");
        public static readonly ISoundPlayable BattleResultLose = SoundInfo.BGM("Download/BGM/LoseBGM", "LoseBGM");
        public static readonly ISoundPlayable BattleResultDraw = SoundInfo.BGM("Download/BGM/DrawBGM", "DrawBGM");
        public static readonly ISoundPlayable[] BattleResults = new[] { BattleResultWin, BattleResultLose, BattleResultDraw };

        public static readonly ISoundPlayable BattleMatchBGM = SoundInfo.BGM("Download/BGM/BattleMatchBGM", "BattleMatchBGM");

        public static readonly ISoundPlayable Home = SoundInfo.BGM("Download/BGM/HomeBGM", "HomeBGM");
        /// <summary>
        /// HomeEvent and StageSelect give the same path and name as Home, so they refer to the same
        /// track.
        /// </summary>
        public static readonly ISoundPlayable HomeEvent = SoundInfo.BGM("Download/BGM/HomeBGM", "HomeBGM");
        public static readonly ISoundPlayable Summon = SoundInfo.BGM("Download/BGM/SummonBGM", "SummonBGM");
        public static readonly ISoundPlayable Island = SoundInfo.BGM("Download/BGM/IslandBGM", "IslandBGM");
        public static readonly ISoundPlayable Quest = SoundInfo.BGM("Download/BGM/QuestBGM", "QuestBGM");
        public static readonly ISoundPlayable StageSelect = SoundInfo.BGM("Download/BGM/HomeBGM", "HomeBGM");
        /// <summary>
        /// The only entry loaded from a Builtin path rather than a Download path.
        /// </summary>
        public static readonly ISoundPlayable Title = SoundInfo.BGM("Builtin/BGM/TitleBGM", "TitleBGM");
    }
}
