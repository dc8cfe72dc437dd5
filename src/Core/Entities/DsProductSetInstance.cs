using System;
using torneTec.SetupGen.MasterSetup.Core.Enums;

namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// One instance of a product set: what is installed of it and what is to be done with it.
    /// </summary>
    public class DsProductSetInstance : IComparable<DsProductSetInstance>
    {
        public DsProductSet Parent { get; set; }
        /// <summary>"1", "2", ...</summary>
        public string InstanceId { get; set; }
        public string UiName { get; set; }
        /// <summary>Unique name of the set and the instance id, e.g. "Core_1".</summary>
        public string UiIdent => Parent.UniqueProductSetName + "_" + InstanceId;
        public object UiToolTip { get; set; }
        /// <summary>Installed (an Add/Remove Programs entry exists).</summary>
        public bool IsInstalled { get; set; }
        /// <summary>Installed version, null when not installed.</summary>
        public string InstalledVersion { get; set; }
        /// <summary>Installed but switched inactive.</summary>
        public bool Inaktiv { get; set; }
        public InstallationActionStateEnum UiActionState { get; set; }
        public InstallationActionStateEnum UiActionDefaultState { get; set; }
        public InstallationActionStateEnum? UiActionHiddenState { get; set; }

        public int CompareTo(DsProductSetInstance other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = string.CompareOrdinal(Parent.UniqueProductSetName, other.Parent.UniqueProductSetName);
            return result != 0 ? result : int.Parse(InstanceId).CompareTo(int.Parse(other.InstanceId));
        }
    }
}
