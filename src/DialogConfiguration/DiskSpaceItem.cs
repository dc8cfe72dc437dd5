namespace torneTec.SetupGen.MasterSetup.DialogConfiguration
{
    /// <summary>One volume's space as the detail dialog's long list shows it.</summary>
    public interface IDiskSpaceItemLong
    {
        string Volume { get; }
        string Description { get; }
        long Total { get; }
        long Used { get; }
        long Required { get; }
        bool Error { get; }
        string Remark { get; }
    }

    /// <summary>One volume's space as the short list and the left bars show it.</summary>
    public interface IDiskSpaceItemShort
    {
        string Volume { get; }
        int RequiredPercentage { get; }
        int UsedPercantge { get; }
        bool Error { get; }
    }

    /// <summary>
    /// Space of one volume: total and used from the drive, required from the selected product sets.
    /// </summary>
    public class DiskSpaceItem : IDiskSpaceItemLong, IDiskSpaceItemShort
    {
        public DiskSpaceItem(string volume, string description, long total, long free, long required, string remark)
        {
            Volume = volume;
            Description = description;
            Total = total;
            Used = total - free;
            Required = required;
            Remark = remark;
        }

        public string Volume { get; }
        public string Description { get; }
        public long Total { get; }
        public long Used { get; }
        public long Required { get; }
        public string Remark { get; }

        /// <summary>A volume is required when the selection puts at least one byte on it.</summary>
        public bool IsRequired => Required > 0;

        /// <summary>The required space does not fit into the free space.</summary>
        public bool Error => Required > Total - Used;

        public int UsedPercantge => Percent(Used);
        public int RequiredPercentage => Percent(Required);

        private int Percent(long value)
        {
            if (Total <= 0) return value > 0 ? 100 : 0;
            var p = (int)(value * 100 / Total);
            return p > 100 ? 100 : p;
        }
    }
}
