using System;
using System.IO;
using UnityEngine;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// A fresh engine, no content packs, and a temp folder that is both the data folder and the current
    /// directory (local content packs are read from ./Data/ContentPacks). What the stand-in prints is kept in Log.
    /// </summary>
    public abstract class TempGameFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter Log = new StringWriter();
        private readonly string previousDirectory = Directory.GetCurrentDirectory();

        protected TempGameFolder()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Folder);
            Engine.Output = Log;
            Engine.Reset();
            ContentPacks.packs.Clear();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            ContentPacks.packs.Clear();
            Engine.Output = Console.Out;
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(Folder, true);
        }
    }
}
