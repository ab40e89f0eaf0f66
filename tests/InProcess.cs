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
        // WeChatSingleton reads its server's address once: the in-process game's server listens here.
        public readonly int ServerPort = GameServerProcess.FreePort();

        public InProcessGame()
        {
            Directory.CreateDirectory(Save);
            Environment.SetEnvironmentVariable("SMALLPUSHER_SAVE", Save);
            Environment.SetEnvironmentVariable("SMALLPUSHER_SERVER", "http://127.0.0.1:" + ServerPort);
            Main = Program.Build();
            Device.Wait(0.5f);
        }
    }

    [CollectionDefinition("game in process")]
    public class InProcessCollection : ICollectionFixture<InProcessGame>
    {
    }
}
