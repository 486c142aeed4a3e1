using System;
using Xunit;

namespace Game.Tests
{
    /// <summary> One game for all tests: MonoGame runs one window a process. </summary>
    public sealed class GameFixture : IDisposable
    {
        public GameHost Host { get; } = new GameHost();

        public void Dispose()
        {
            Host.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
