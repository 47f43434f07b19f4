using System;
using System.IO;
using Xunit;

// The jobs read and write files in the working directory, which is shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs a test inside a new temporary working directory and removes it afterwards.</summary>
    internal sealed class WorkingDirectory : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();
        public readonly string Path = Directory.CreateTempSubdirectory("tests").FullName;

        public WorkingDirectory()
        {
            Directory.SetCurrentDirectory(Path);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(Path, true);
        }
    }
}
