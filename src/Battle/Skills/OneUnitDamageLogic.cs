using UnityEngine;

using Belretec.Battle.StatusEffects;

namespace Belretec.Battle.Skills
{
    /// <summary>
    /// Should be used by Skills where there is only one Unit being targeted.
    /// </summary>
    public abstract class OneUnitDamageLogic : ShapelessLogic<TargetResponse<Unit>, LogicResponse<Unit.AttackedResponse>>
    {
        /// <summary>
        /// Wraps the attacked response so batch damage can stay generic over the logic.
        /// </summary>
        public sealed override LogicResponse<Unit.AttackedResponse> ApplyLogic(TargetResponse<Unit> target)
        {
            var response = new LogicResponse<Unit.AttackedResponse>();
            response.logic = Logic(target.target);
            return response;
        }

        public abstract Unit.AttackedResponse Logic(Unit u);
    }
}
