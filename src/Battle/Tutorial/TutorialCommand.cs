/*
 * Binds one timing point to a factory that builds that step's animation block.
 * TutorialCommandRunner runs the factory only when the battle reaches a matching timing.
 */
using System;
using UnityEngine;
using AnimationBlockLibrary;

namespace Belretec.Battle.Tutorial
{
    /// <summary>
    /// 指定のタイミングで実行するラムダを保持する
    /// </summary>
    public class TutorialCommand
    {
        public enum CommandType
        {
            BeforeTurnBegin,
            AfterTurnBegin,
            SelfOperation,
            OpponentOperation,
            BeforeChain,
            AfterChain,
            BeforeAttack,
            AfterAttack,
            BeforeRemoveKilledUnits,
            AfterRemoveKilledUnits,
            BeforePush,
            AfterPush,
            StartCaluculationAI,
            StartTimer,
            BeforeReward,
            EndScript, // 全てのスクリプトが終わった
        }

        public TutorialCommand(CommandType commandType, Func<AnimationBlock> action)
        {
            Type = commandType;

            // A null action becomes an empty-animation factory, and Run has a private setter set
            // only here, so Run is never null.
            if (action != null)
            {
                Run = action;
            }
            else
            {
                Run = () => AnimationBlock.EmptyAnimation;
            }
        }

        /// <summary>
        /// A command that uses up its scripted step at the given timing without showing anything.
        /// </summary>
        public static TutorialCommand SkipCommand(CommandType commandType)
        {
            return new TutorialCommand(commandType, () => AnimationBlock.EmptyAnimation);
        }

        public CommandType Type { get; private set; }
        public System.Func<AnimationBlock> Run { get; private set; }
    }
}
