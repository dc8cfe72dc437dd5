using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Enums;

[assembly: InternalsVisibleTo("MasterSetup.Tests")]

namespace torneTec.SetupGen.MasterSetup.DialogConfiguration
{
    public partial class DialogConnector
    {
        private const string Rls = "/Content/Rls/";
        private const string TorneTecEula = "torneTec_EULA";

        /// <summary>The steps as (name, page URI); the links are made from them on demand.</summary>
        private List<KeyValuePair<string, string>> _steps;
        /// <summary>Titles of the additional EULA steps, kept until a reset.</summary>
        private List<string> _eulaTitles;
        /// <summary>List of NavigationLink, typed loosely so the class loads without WPF.</summary>
        private IList _links;

        /// <summary>The wizard's steps for the current run mode.</summary>
        public List<NavigationLink> NavigationConfiguration
        {
            get
            {
                if (_steps == null) UpdateNavigationConfiguration(true);
                if (_links == null)
                {
                    _links = _steps.Select(s => new NavigationLink
                    {
                        Name = s.Key,
                        DisplayName = s.Key,
                        Source = new Uri(s.Value, UriKind.Relative)
                    }).ToList();
                }

                return (List<NavigationLink>)_links;
            }
        }

        /// <summary>
        /// Rebuilds the steps for RunMode and the command line; resetEulaNavigation takes the
        /// additional EULA steps afresh from the configuration.
        /// </summary>
        public void UpdateNavigationConfiguration(bool resetEulaNavigation)
        {
            if (resetEulaNavigation || _eulaTitles == null)
            {
                _eulaTitles = DsEulaConfigurationsDvdConfig.Where(e => e.UniqueEulaName != TorneTecEula)
                    .Select(e => e.DlgTitle).ToList();
            }

            _steps = BuildSteps();
            _links = null;
        }

        /// <summary>The step names and URIs in order.</summary>
        internal List<KeyValuePair<string, string>> BuildSteps()
        {
            InstallStateEnum mode = RunMode;
            bool install = mode != InstallStateEnum.Modify && mode != InstallStateEnum.Repair && mode != InstallStateEnum.Uninstall;
            var steps = new List<KeyValuePair<string, string>> { Step("Welcome", Rls + "Welcome.xaml") };
            if (install || mode == InstallStateEnum.Modify)
            {
                if (DsEulaConfigurationsDvdConfig.Any(e => e.UniqueEulaName == TorneTecEula))
                    steps.Add(Step("Eula", Rls + "Eula.xaml"));
                steps.AddRange(_eulaTitles.Select(t => Step(t, Rls + "Eula2.xaml#" + t)));
            }

            if (install && !OnlyFixedTargetDirs)
                steps.Add(Step("Path", Rls + "Path.xaml"));
            if (mode != InstallStateEnum.Uninstall)
                steps.Add(Step(SelectionPageTitle, Rls + "Products.xaml"));
            if (install || mode == InstallStateEnum.Modify)
                steps.Add(Step("Information", Rls + "Information.xaml"));
            steps.Add(Step("Summary", Rls + "Summary.xaml"));
            // A config-only run ends on the summary page, where the settings are saved; the Finish
            // step still closes the part of the steps that shows the post-install options.
            if (!MsCmdLineStates.Configonly)
                steps.Add(Step("Install", "/Content/Release/Install.xaml"));
            steps.Add(Step("Finish", Rls + "Finish.xaml"));

            return steps;
        }

        private static KeyValuePair<string, string> Step(string name, string uri) => new KeyValuePair<string, string>(name, uri);
    }
}
