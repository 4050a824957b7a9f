namespace Belretec.Battle.Skills
{
    /// <summary>
    /// A skill whose targets can be read without applying its logic, such as a marker skill.
    /// </summary>
    public interface IHasTarget<TTargetResponse> where TTargetResponse : TargetResponse
    {
        TTargetResponse GetTargetResponse();
    }
}
