using System;
using System.Diagnostics;
using System.IO;
using torneTec.SetupGen.MasterSetup.DialogConfiguration.DataTypeAttributes;
using torneTec.SetupGen.MasterSetup.Helper.FileSystem;
using Xunit;

namespace MasterSetup.Tests
{
    public class FileSystemTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "MsFsTests_" + Guid.NewGuid().ToString("N"));

        public FileSystemTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "Tools"));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TypedGlobalPathPassesTheChecksOfTheDetailDialogAndKeepsTheDiskCasing()
        {
            // As DiskSpaceDetailCommand: transform, reparse point, validation, write access, other installation.
            string typed = "  \"" + dir + Path.DirectorySeparatorChar + "x" + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + "tools" + Path.DirectorySeparatorChar + "New" + Path.DirectorySeparatorChar + "\" ";
            string path = PathTransform.GetTransformedPath(typed);

            Assert.Equal(Path.Combine(dir, "tools", "New"), path);
            Assert.False(PathTransform.GetIsReparsePoint(path));
            Assert.True(new IsValidGlobalInstallPath().IsValid(path));
            Assert.True(ReadWriteAccess.CheckWriteAccess(path));
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "Tools")));
            Assert.False(OtherInstallations.FindDSInstallationInPath(path));
            Assert.Equal(Path.Combine(dir, "Tools", "New"), FoldersCaseSensitive.GetPathCaseSensitive(path));
        }

        [Fact]
        public void PathBelowAnotherInstallationIsFound()
        {
            File.WriteAllText(Path.Combine(dir, "Tools", OtherInstallations.InstallationMarkerFile), "");

            Assert.True(OtherInstallations.FindDSInstallationInPath(Path.Combine(dir, "Tools", "Sub", "Deeper")));
            Assert.False(OtherInstallations.FindDSInstallationInPath(Path.Combine(dir, "Other")));
        }

        [Fact]
        public void FolderBehindALinkIsAReparsePoint()
        {
            if (Path.DirectorySeparatorChar != '/')
            {
                return; // links need rights on Windows; the tests run under Mono
            }
            string link = Path.Combine(dir, "Link");
            Process.Start("ln", "-s \"" + Path.Combine(dir, "Tools") + "\" \"" + link + "\"").WaitForExit();

            Assert.True(PathTransform.GetIsReparsePoint(link));
            Assert.True(PathTransform.GetIsReparsePoint(Path.Combine(link, "NotYet")));
        }
    }
}
