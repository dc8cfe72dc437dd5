/*
 * Turns EULA configuration entries into page view models. Each model gets its name, dialog title
 * and document to load, starts with the agree box cleared, and is initialised before it is added
 * to the result.
 */
using System.Collections.Generic;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup
{
    public class EulaFactory
    {
        public EulaFactory()
        {

        }

        /// <summary>
        /// Builds one page model per entry, in input order, skipping the entry named torneTec_EULA
        /// (ordinal, case-sensitive match). Null input gives an empty list, never null.
        /// </summary>
        internal List<EulaViewModel2> CreateEulaModels(List<DsEulaConfiguration> dsEulaConfigurationsDvdConfig)
        {
            List<EulaViewModel2> eulaViewModels = new List<EulaViewModel2>();
            if (dsEulaConfigurationsDvdConfig != null)
            {
				foreach (DsEulaConfiguration dsEulaConfiguration in dsEulaConfigurationsDvdConfig)
                {
                    // Equals is called on the name itself, so each entry and its UniqueEulaName
                    // must be non-null.
                    if (!dsEulaConfiguration.UniqueEulaName.Equals(@"torneTec_EULA"))
                    {
                        EulaViewModel2 eulaViewModel = new EulaViewModel2()
                        {
                            UniqueEulaName = dsEulaConfiguration.UniqueEulaName,
                            Eula2BtnNextParam = ("#EULA2#" + dsEulaConfiguration.UniqueEulaName),
                            DialogTitle = dsEulaConfiguration.DlgTitle,
                            LoadDocumentName = dsEulaConfiguration.LoadFileName,
                            CheckBoxAgreeChecked = false
                        };

                        // Init runs after the object initializer, so it sees every property
                        // already set.
                        eulaViewModel.Init();
                        eulaViewModels.Add(eulaViewModel);
                    }
                }
            }
            return eulaViewModels;
        }
    }
}
