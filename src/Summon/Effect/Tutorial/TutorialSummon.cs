/*
 * Bundles the first captain and the gacha draw response that the tutorial summon effect plays
 * back.
 */
using Belretec.Common.Enum;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Summon.Effect.Tutorial
{
    /// <summary>
    /// チュートリアル召喚に使う引数
    /// </summary>
    public class TutorialSummon
    {
        public FirstCaptain firstCaptain;
        public DrawGachaResponseInfo drawGachaResponseDummyInfo;
    }
}
