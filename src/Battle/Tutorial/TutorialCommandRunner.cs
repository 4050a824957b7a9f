/*
 * Steps through a sequence of tutorial commands one at a time. The constructor moves to the first
 * command. RunScript runs the current command and advances only when its type equals the requested
 * timing; any other timing gets an empty animation and the position stays put. Once the sequence
 * is exhausted or released, the current type reads as EndScript.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AnimationBlockLibrary;

namespace Belretec.Battle.Tutorial
{
    /// <summary>
    /// チュートリアルの実行順番を管理する
    /// </summary>
    public class TutorialCommandRunner
    {
        IEnumerator<TutorialCommand> script;

        private TutorialCommand CurrentCommand
        {
            get
            {
                // After release or exhaustion there is no current command, which
                // CurrentCommandType turns into EndScript.
                if (script == null) return null;
                return script.Current;
            }
        }

        public TutorialCommand.CommandType CurrentCommandType
        {
            get
            {
                var command = CurrentCommand;
                if (command != null) return command.Type;
                return TutorialCommand.CommandType.EndScript;
            }
        }

        public bool IsAllScriptEnded
        {
            get { return CurrentCommandType == TutorialCommand.CommandType.EndScript; }
        }

        public TutorialCommandRunner(IEnumerator<TutorialCommand> script)
        {
            this.script = script;
            // An enumerator starts before its first element, so this MoveNext makes Current valid.
            // An empty script is released at once and IsAllScriptEnded becomes true.
            MoveNextCommand();
        }
        /// <summary>
        /// Disposes the enumerator if ReleaseScript was never called by its owner.
        /// </summary>
        ~TutorialCommandRunner()
        {
            ReleaseScript();
        }


        /// <summary>
        /// コマンドを次に移動する
        /// </summary>
        private void MoveNextCommand()
        {
            if (script == null) return;

            if (!script.MoveNext())
            {
                ReleaseScript();
            }
        }

        /// <summary>
        /// チュートリアル用のスクリプトを破棄する
        /// </summary>
        public void ReleaseScript()
        {
            if (script == null) return;
            // For a C# iterator, Dispose runs any pending finally blocks.
            script.Dispose();
            script = null;
        }

        public AnimationBlock RunScript(TutorialCommand.CommandType commandType)
        {
            Debug.Assert(commandType != TutorialCommand.CommandType.EndScript,
                $"not support {TutorialCommand.CommandType.EndScript}"); // 終わり処理を実装してない

            // Example: with BeforeAttack current, RunScript(AfterTurnBegin) returns an empty
            // animation and keeps the position, while RunScript(BeforeAttack) builds that block
            // and advances.
            if (CurrentCommandType == commandType)
            {
                // The block is built before MoveNext, so the next iterator step runs before the
                // returned block plays.
                var block = CurrentCommand.Run();
                MoveNextCommand();

                return block;
            }

            return AnimationBlock.EmptyAnimation;
        }
    }
}
