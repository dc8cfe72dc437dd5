using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// A product set of the release: its products, dependencies and instances.
    /// </summary>
    public class DsProductSet
    {
        public string UniqueProductSetName { get; set; }
        public string UiName { get; set; }
        /// <summary>Description in BBCode.</summary>
        public string UiProdSetDescription { get; set; }
        public Uri UiImagePath { get; set; }
        public bool? MultiInstance { get; set; }
        /// <summary>Its packages are on another media.</summary>
        public bool NotOnMedia { get; set; }
        public string UiProdSetLockMessage { get; set; }
        public string UiProdSetLockMessageDetails { get; set; }
        public string UiProdSetWarnMessage { get; set; }
        public string UiProdSetWarnMessageDetails { get; set; }
        /// <summary>The referenced release of the release configuration that this set refers to, null for none.</summary>
        public string ReferencedRelease { get; set; }
        /// <summary>Unique names of the sets this set needs.</summary>
        public List<string> ProductSetDependencies { get; } = new List<string>();
        public List<DsProduct> Products { get; } = new List<DsProduct>();
        public List<DsProductSetInstance> DsProductSetInstances { get; } = new List<DsProductSetInstance>();
        public bool UiSelected { get; set; }
        /// <summary>Current search hit inside this set (1..UiSearchCount).</summary>
        public int UiSearchIndex { get; set; }
        /// <summary>Search hits inside this set.</summary>
        public int UiSearchCount { get; set; }

        /// <summary>The products as a BBCode list, one per line.</summary>
        public string GetProductList()
        {
            return string.Join(Environment.NewLine, Products.Select(p => string.IsNullOrEmpty(p.Version) ? p.Name : $"{p.Name} {p.Version}"));
        }

        /// <summary>The given set names as a BBCode list, one per line.</summary>
        public string GetProductDependencyList(IEnumerable<string> productSetNames)
        {
            return string.Join(Environment.NewLine, productSetNames.Select(n => "[b]" + n + "[/b]"));
        }
    }
}
