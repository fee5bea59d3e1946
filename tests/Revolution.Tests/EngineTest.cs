using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Revolution.Tests
{
    /// <summary>
    /// Each test starts from an empty engine and an empty data folder (one per test run, as the
    /// save code reads the folder once).
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "revolution-tests-" + Environment.ProcessId);

        protected EngineTest()
        {
            EngineLoop.Reset();
            Application.persistentDataPath = DataFolder;
            foreach (string file in Directory.GetFiles(DataFolder))
            {
                File.Delete(file);
            }
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
