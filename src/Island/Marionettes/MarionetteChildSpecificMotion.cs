/*
 * Plays one configured pose, optionally with a voice line and a turn, until one of several end
 * conditions fires. SetSimpleDemeanorParameter must come before initialization, because
 * InitChildAdditionally reads the parameter; it also fixes the duration and runs the additional
 * action. The child is finished when the pose ends or the duration passes. It also finishes when
 * the voice or the turn ends, if the parameter asks for that.
 */
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildSpecificMotion : MarionetteChild
    {
        private bool isFinished;

        private float? duration;

        private SimpleDemeanorParameter parameter;

        protected override void InitChildAdditionally()
        {
            // pose をセットして、終わったら終了フラグを立てる
            MA.Pose.SetPose(parameter.Pose, () =>
            {
                FinishCurrentChild();
            });

            // ボイスが設定されていれば喋る
            var voiceSituation = parameter.VoiceSituation;
            if (voiceSituation.HasValue)
            {
                MA.Voice.Talk(parameter.VoiceSituation.Value, DoWhenVoiceEnd);
            }
        }
        
        private void FinishCurrentChild()
        {
            isFinished = true;
        }

        protected override bool LateUpdateChildAdditionally()
        {
            // duration が設定されていた場合はカウント計算
            if (duration.HasValue && duration.Value < Marionette.ChildElapsedTimeSeconds)
            {
                // Once the duration has passed, the child is marked finished and the generic
                // trigger fires.
                FinishCurrentChild();
                MA.Pose.SetGenericTrigger();
            }

            // turn operations
            switch (parameter.TurnOperation)
            {
                case TurnOperation.Center:
                    // To face the tile center, the negated position on the tile is turned into a
                    // yaw in degrees with Atan2(x, z). For example, position (1, 0, 0) gives -90.
                    var d = -MA.RealPosition.Location.PositionOnTile;
                    var eu = Mathf.Atan2(d.x, d.z) / Mathf.PI * 180.0f;
                    MA.Angle.TurnGradually(eu, DoWhenTurnEnd);
                    break;
                case TurnOperation.Player:
                    MA.Angle.TurnToPlayerGradually(DoWhenTurnEnd);
                    break;
            }
            
            return isFinished;
        }

        private void DoWhenVoiceEnd()
        {
            if (parameter.FinishWhenVoiceEnd)
            {
                FinishCurrentChild();
            }
        }

        private void DoWhenTurnEnd()
        {
            if (parameter.FinishWhenTurnEnd)
            {
                FinishCurrentChild();
            }
        }

        protected override void FinishChildAdditionally()
        {
        }
        
        public void SetSimpleDemeanorParameter(SimpleDemeanorParameter parameter)
        {
            this.parameter = parameter;

            if (parameter.Duration != null)
            {
                // The duration function is evaluated once here, and the stored value stays fixed
                // for this child.
                duration = parameter.Duration();
            }
            
            // additional action
            parameter.AdditionalAction.SafeCall(this);
        }
    }
}
