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
        /// <summary>
        /// "_Name_" for instance 1, "_Name_2" for instance 2: the Products page gives the set button the Uid
        /// "_" + UiIdent of instance 1, so a set button and its instance buttons differ by one character.
        /// </summary>
        public string UiIdent => "_" + Parent.UniqueProductSetName + "_" + (InstanceId == "1" ? string.Empty : InstanceId);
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
