/*
 * Defines the logic stage of a skill. A MonoBehaviour base knows its owning Skill and reaches the
 * Singletons through it. A generic layer's ApplyLogic turns a target and a shape response into a
 * typed logic response, and LogicByL fixes that response to LogicResponse<TLogic>, whose single
 * field carries the payload.
 */
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public abstract class Logic : MonoBehaviour
    {
        public Skill caster;

        protected Logic() { }

        public Singletons Singletons
        {
            get { return caster.Singletons; }
        }
    }

    public abstract class Logic<TShapeResponse, TTargetResponse, TLogicResponse> : Logic
        where TShapeResponse : ShapeResponse 
        where TTargetResponse : TargetResponse
        where TLogicResponse : LogicResponse
    {
        protected Logic() { }

        public abstract TLogicResponse ApplyLogic(TTargetResponse target, TShapeResponse shapeResponse);
    }

    public abstract class LogicByL<TShapeResponse, TTargetResponse, TLogic> : Logic<TShapeResponse, TTargetResponse, LogicResponse<TLogic>> 
        where TShapeResponse : ShapeResponse 
        where TTargetResponse : TargetResponse
    {
        protected LogicByL() : base()
        { }
    }

    public class LogicResponse{
        public LogicResponse(){}
    }

    public class LogicResponse<TLogic> : LogicResponse
    {
        public TLogic logic;

        public LogicResponse():base() {}
    }
}
