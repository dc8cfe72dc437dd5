using System.Collections.Generic;
using System.Linq;

namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// Product sets holding search hits, stepped through hit by hit. Index counts the hits of the
    /// sets before the current one.
    /// </summary>
    public class DsProductSetCollection : List<DsProductSet>
    {
        private int _current;

        public DsProductSetCollection(IEnumerable<DsProductSet> sets) : base(sets.Where(s => s.UiSearchCount > 0))
        {
        }

        public int Index => this.Take(_current).Sum(s => s.UiSearchCount);

        public bool IsSelected(DsProductSet set) => Count > 0 && ReferenceEquals(this[_current], set);

        public DsProductSet GetFirst()
        {
            _current = 0;
            this[0].UiSearchIndex = 1;
            return this[0];
        }

        public DsProductSet GetNext()
        {
            DsProductSet set = this[_current];
            if (set.UiSearchIndex < set.UiSearchCount)
            {
                set.UiSearchIndex++;
                return set;
            }

            _current = (_current + 1) % Count;
            this[_current].UiSearchIndex = 1;
            return this[_current];
        }

        public DsProductSet GetPrevious()
        {
            DsProductSet set = this[_current];
            if (set.UiSearchIndex > 1)
            {
                set.UiSearchIndex--;
                return set;
            }

            _current = (_current + Count - 1) % Count;
            this[_current].UiSearchIndex = this[_current].UiSearchCount;
            return this[_current];
        }
    }
}
