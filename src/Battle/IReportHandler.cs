namespace Belretec.Battle
{
    /// <summary>
    /// Shows the result reports one after another; a report calls OnGoingNext when it is done.
    /// </summary>
    public interface IReportHandler
    {
        void OnGoingNext(IReportBehaviour report);
    }

    /// <summary>
    /// One report of the battle result.
    /// </summary>
    public interface IReportBehaviour
    {
        void Show();
        void Destroy();
    }
}
