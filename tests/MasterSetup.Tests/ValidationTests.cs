using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using torneTec.SetupGen.MasterSetup.DialogConfiguration.DataTypeAttributes;
using torneTec.SetupGen.MasterSetup.Properties;
using Xunit;

namespace MasterSetup.Tests
{
    public class ValidationTests
    {
        /// <summary>Stand-in for DiskSpaceDetailViewModel's validated property.</summary>
        private class PathHolder
        {
            [IsValidGlobalInstallPath]
            public string __GlobalInstallationPath { get; set; }
        }

        public static IEnumerable<object[]> Paths()
        {
            string temp = Path.GetTempPath();
            yield return new object[] { Path.Combine(temp, "torneTec", "Release"), true };
            yield return new object[] { Path.Combine("relative", "folder"), false };
            yield return new object[] { Path.GetPathRoot(temp), false };
            yield return new object[] { Path.Combine(temp, "a|b"), false };
            yield return new object[] { Path.Combine(temp, "a:b"), false };
            yield return new object[] { Path.Combine(temp, new string('x', 151)), false };
            yield return new object[] { "", false };
        }

        [Theory]
        [MemberData(nameof(Paths))]
        public void GlobalInstallPathIsValidatedWithTheResourceMessage(string path, bool valid)
        {
            // As BaseViewModel.Validate does it.
            var results = new List<ValidationResult>();
            var context = new ValidationContext(new PathHolder()) { MemberName = nameof(PathHolder.__GlobalInstallationPath) };

            Assert.Equal(valid, Validator.TryValidateProperty(path, context, results));
            if (!valid)
            {
                Assert.StartsWith("Invalid installation path.", results[0].ErrorMessage);
                Assert.Equal(Resources.IsValidGlobalInstallPath_Invalid_path, results[0].ErrorMessage);
            }
        }
    }
}
