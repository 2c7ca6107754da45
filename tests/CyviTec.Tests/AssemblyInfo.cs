using System;
using System.IO;
using System.Runtime.CompilerServices;

// The framework keeps static state (the application, its container and shell), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyviTec.Tests
{
    internal static class TestData
    {
        /// <summary>
        /// Settings and files of the app under test go to a fresh directory of this run.
        /// </summary>
        [ModuleInitializer]
        internal static void UseFreshDataDirectory()
        {
            var path = Path.Combine(Path.GetTempPath(), "cyvitec-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("CYVITEC_DATA", path);
        }
    }
}
