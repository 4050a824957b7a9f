namespace Belretec.Battle.Skills
{
    /// <summary>
    /// Takes the fixed value that SkillHandlerDirect works out for the skill's level.
    /// </summary>
    public interface ISetDirect
    {
        void SetDirect(int value);
    }

    /// <summary>
    /// Takes a percentage for the skill.
    /// </summary>
    public interface ISetPercent
    {
        void SetPercent(int percent);
    }

    /// <summary>
    /// Takes the number of rows that SkillHandlerPush pushes.
    /// </summary>
    public interface ISetPush
    {
        void SetPushedRowCount(int count);
    }

    /// <summary>
    /// Takes the number of turns that SkillHandlerStatusEffect gives a status effect.
    /// </summary>
    public interface ISetStatusEffect
    {
        void SetTime(int time);
    }
}
