/*
 * Builds one EULA view model per configuration entry, copying its dialog title and document name,
 * starting with the agree box unchecked, and calling Init on each model before adding it.
 */
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.ViewModels;
using System.Collections.Generic;

namespace torneTec.SetupGen.MasterSetup {
    public class EulaFactory {
        public EulaFactory() { }

        internal List<EulaViewModel2> CreateEulaModels(List<DsEulaConfiguration> dsEulaConfigurationsDvdConfig) {
            var eulaModels = new List<EulaViewModel2>();
            // A null configuration list yields an empty list, not null.
            if (dsEulaConfigurationsDvdConfig != null) {
                foreach (var dsEulaConfig in dsEulaConfigurationsDvdConfig) {
                    EulaViewModel2 model = new EulaViewModel2 {
                        DialogTitle = dsEulaConfig.DlgTitle,
                        LoadDocumentName = dsEulaConfig.LoadFileName,
                        CheckBoxAgreeChecked = false,
                    };
                    model.Init();
                    eulaModels.Add(model);
                }
            }
            return eulaModels;
        }
    }
}
