using Belretec.Card;

namespace Belretec.Island.Marionettes
{
    /// <summary>
    /// A behaviour that queues a marionette's steps for one demeanor of its card.
    /// </summary>
    public interface IMarionetteDemeanor
    {
        Demeanor Demeanor { get; }
        void Act(IMarionetteAccessor marionetteAccessor);
    }
}
