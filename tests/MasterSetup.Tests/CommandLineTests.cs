using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using Xunit;

namespace MasterSetup.Tests
{
    [Collection("Session")]
    public class CommandLineTests
    {
        [Theory]
        [InlineData("/Unattended", nameof(MsCmdLineStates.Unattended), true)]
        [InlineData("/showprogress", nameof(MsCmdLineStates.ShowProgress), true)]
        [InlineData("/Ignorependingreboot", nameof(MsCmdLineStates.Ignorependingreboot), true)]
        [InlineData("/Configonly", nameof(MsCmdLineStates.Configonly), true)]
        [InlineData("/Multiinstance", nameof(MsCmdLineStates.Multiinstance), true)]
        [InlineData("/Dvdroot=\"D:\\Release 2024\"", nameof(MsCmdLineStates.Dvdroot), "D:\\Release 2024")]
        [InlineData("/LoadFileName=C:\\setup.ini", nameof(MsCmdLineStates.LoadFileName), "C:\\setup.ini")]
        [InlineData("/ProgressFile=C:\\progress.txt", nameof(MsCmdLineStates.ProgressFile), "C:\\progress.txt")]
        [InlineData("--uninstall", nameof(MsCmdLineStates.Action), InstallStateEnum.Uninstall)]
        public void EachSwitchSetsItsState(string arg, string state, object expected)
        {
            Assert.Null(MsCmdLineStates.Parse(new[] { "/Unattended", arg }));

            Assert.Equal(expected, typeof(MsCmdLineStates).GetProperty(state).GetValue(null));
            Assert.True(MsCmdLineStates.Unattended);
        }

        [Theory]
        [InlineData("/Unknown")]
        [InlineData("/Dvdroot")]
        [InlineData("/Unattended=yes")]
        [InlineData("--install", "--repair")]
        public void MalformedSwitchIsAnError(params string[] args)
        {
            Assert.Contains(args[args.Length - 1], MsCmdLineStates.Parse(args));
        }
    }
}
