/*
 * Shared base for the scene tests. Each test gets its own data folder, a reset host whose output
 * goes to a StringWriter, and the scenes added again. The input helpers press, hold or move, then
 * run frames so the effects appear in Shown. Tests run one at a time because they all use the one
 * static Host.
 */
using System;
using System.IO;
using FalcoEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Falco.Tests
{
    /// <summary>Each test starts the program's scenes as EntryPoint registers them, with empty saved data.</summary>
    public abstract class FalcoTest
    {
        protected readonly StringWriter output = new StringWriter();

        protected FalcoTest()
        {
            // A new folder name for each test, so PlayerPrefs saved by one test are never read by
            // another.
            Environment.SetEnvironmentVariable("FALCO_DATA_DIR", Path.Combine(Path.GetTempPath(), "falco-tests-" + Guid.NewGuid()));
            Host.Reset();
            Host.Output = output;
            EntryPoint.AddScenes();
        }

        protected void Open(string scene)
        {
            SceneManager.LoadScene(scene);
            Host.Frames(2);
        }

        /// <summary>
        /// Holds the key down for the given number of frames, then releases it and runs two more
        /// frames; the table tests hold it for 40.
        /// </summary>
        protected void Key(ScanCode key, int frames = 2)
        {
            Host.Key(key, true);
            Host.Frames(frames);
            Host.Key(key, false);
            Host.Frames(2);
        }

        protected void Click(int button)
        {
            Host.Mouse(button, true);
            Host.Frames(2);
            Host.Mouse(button, false);
            Host.Frames(2);
        }

        /// <summary>Mouse movement in steps of one degree of look (10 units).</summary>
        protected void Look(float degreesRight, float degreesUp)
        {
            Host.Move(degreesRight * 10f, degreesUp * 10f);
            Host.Frames(2);
        }

        protected string Shown => output.ToString();
    }
}
