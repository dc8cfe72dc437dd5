using System;
using System.IO;
using torneTec.SetupGen.MasterSetup.Helper.PreSelection;
using Xunit;

namespace MasterSetup.Tests
{
    public class PreSelectionTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "MsPreSelection_" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void NamesOfTheReleaseMappingAreReadOnceEach()
        {
            File.WriteAllText(file, "<PreSelection><Release Mapping=\"R2024\"><ProductSet Name=\"A\"/><ProductSet Name=\"B\"/></Release>" +
                "<Release Mapping=\"R2023\"><ProductSet Name=\"Old\"/></Release><Release Mapping=\"R2024\"><ProductSet Name=\"A\"/></Release></PreSelection>");
            string reason = string.Empty;

            Assert.Equal(new[] { "A", "B" }, PreSelectionXml.GetProductSetNamesFromVeProFile(file, "R2024", ref reason));
            Assert.Equal(string.Empty, reason);
        }

        [Theory]
        [InlineData("<PreSelection><Release Mapping=\"R2023\"><ProductSet Name=\"Old\"/></Release></PreSelection>", "no preselection for the release 'R2024'")]
        [InlineData("<Other/>", "is not a preselection file")]
        [InlineData("<PreSelection><Release", "could not be read")]
        public void UnusableFileGivesNoNamesAndAReason(string content, string expectedReason)
        {
            File.WriteAllText(file, content);
            string reason = string.Empty;

            Assert.Empty(PreSelectionXml.GetProductSetNamesFromVeProFile(file, "R2024", ref reason));
            Assert.Contains(expectedReason, reason);
        }
    }
}
