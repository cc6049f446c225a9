/*
 * Describes one RAID level on a controller: default strip sizes and lists of allowed migrations,
 * disk counts and strip sizes. Rows are looked up by Id through SystemData.GetRaidLevelById.
 */
using System;
using System.Collections.Generic;
using IAStorCommon;

namespace IAStorUtil
{
    [Serializable]
    public class RaidLevelTable
    {
        /// <summary>
        /// The list setters are private, so the lists are created here. Each new table starts with
        /// four empty lists that callers fill with Add.
        /// </summary>
        public RaidLevelTable()
        {
            MigrationsSupported = new List<RaidType>();
            MigrationsDiskAdd = new List<RaidType>();
            DiskCountsSupported = new List<uint>();
            StripSizesSupported = new List<StripSize>();
        }

        public uint Id { get; set; }
        public uint ControllerId { get; set; }
        public RaidType RaidLevel { get; set; }
        /// <summary>
        /// There are two defaults, the second for SSDs; nothing here checks either one against
        /// StripSizesSupported.
        /// </summary>
        public StripSize DefaultStripSize { get; set; }
        public StripSize DefaultSsdStripSize { get; set; }
        public List<RaidType> MigrationsSupported { get; private set; }
        public List<RaidType> MigrationsDiskAdd { get; private set; }
        public List<uint> DiskCountsSupported { get; private set; }
        public List<StripSize> StripSizesSupported { get; private set; }
    }
}
