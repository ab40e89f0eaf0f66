using System;
using System.IO;
using proSmallPusher;
using UnityEngine;
using Xunit;

namespace SmallPusher.Tests
{
    /// <summary>
    /// The game started in this process as the start does, for calls that no button reaches. The
    /// managers are static, so every test of the collection shares this one game.
    /// </summary>
    public sealed class InProcessGame
    {
        public readonly string Save = Path.Combine(Path.GetTempPath(), "smallpusher-" + Guid.NewGuid().ToString("N"));
        public readonly MainMono Main;

        public InProcessGame()
        {
            Directory.CreateDirectory(Save);
            Environment.SetEnvironmentVariable("SMALLPUSHER_SAVE", Save);
            Main = Program.Build();
            Device.Wait(0.5f);
        }
    }

    [CollectionDefinition("game in process")]
    public class InProcessCollection : ICollectionFixture<InProcessGame>
    {
    }
}
