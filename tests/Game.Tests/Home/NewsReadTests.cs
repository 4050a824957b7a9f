/*
 * Checks the local store of read news: an id stays unread until it is marked, marking it twice
 * still leaves it read, and the next id stays unread.
 */
using System;
using Belretec.Operation.Data;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class NewsReadTests
    {
        [Fact]
        public void ANewsItemIsUnreadUntilMarkedAndOnlyThatItemIsMarked()
        {
            EngineScenes.LoadSingletons();
            // Local storage outlives the run, so the ids are new each time.
            var id = DateTime.UtcNow.Ticks;
            var repository = AlreadReadNewsRepository.Instance;

            Assert.False(repository.IsAlreadyRead(id));

            repository.SetIsAlreadRead(id);
            repository.SetIsAlreadRead(id);

            Assert.True(repository.IsAlreadyRead(id));
            Assert.False(repository.IsAlreadyRead(id + 1));
        }
    }
}
