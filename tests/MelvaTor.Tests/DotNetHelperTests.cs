/*
 * Checks that EnsureDotNet8Installed returns false on a machine without .NET 8 where the download
 * fails, and that its callback receives exactly three messages in order: the check, the start of
 * installation and the error.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelvaTor.Helpers;
using Xunit;

namespace MelvaTor.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so no other test can change the
    /// shared static culture while this one runs.
    /// </summary>
    [Collection("Culture")]
    public class DotNetHelperTests
    {
        // These machines run a newer runtime only, and the runtime installer's host does not resolve here.
        [Fact]
        public async Task EnsureDotNet8Installed_WithoutNet8_LogsTheCheckAndTheFailedDownload()
        {
            // The expected messages are English literals, so the culture must be set before any
            // text is produced.
            LocalizationManager.SetCulture("en-US");
            var log = new List<string>();

            Assert.False(DotNetHelper.IsDotNet8Installed());
            // The callback records each message in arrival order and completes at once.
            bool ok = await DotNetHelper.EnsureDotNet8Installed(msg => { log.Add(msg); return Task.CompletedTask; });

            Assert.False(ok);
            Assert.Equal(3, log.Count);
            Assert.Equal("Checking for .NET 8…", log[0]);
            Assert.Equal(".NET 8 not found. Starting silent installation…", log[1]);
            Assert.StartsWith("Error during .NET 8 installation: ", log[2]);
        }
    }
}
