/*
 * One volume's row in the storage data model, marked serializable so it reaches clients by value
 * in SystemData.Volumes.
 */
using System;

namespace IAStorUtil
{
    [Serializable]
    public class VolumeTable
    {
        public uint Id { get; set; }
        public uint ArrayId { get; set; }
        public uint ControllerId { get; set; }
        /// <summary>
        /// Passing this to SystemData.GetRaidLevelById gives the matching RaidLevelTable, or null.
        /// </summary>
        public uint RaidLevelId { get; set; }
        public string VolumeName { get; set; }
        /// <summary>
        /// State can differ from RawVolumeState: NonRedundantVolumeTranslator sets it to
        /// NormalMarkedDegraded whenever RawVolumeState is VolStateNonRedundant.
        /// </summary>
        public VolumeState State { get; set; }
        public Middleware.VolumeState RawVolumeState { get; set; }
        public IrrtSubstate IrrtDetail { get; set; }
        public bool IsManualSync { get; set; }
        public uint TotalSize { get; set; }
        /// <summary>
        /// This is a plain uint, not the StripSize enum used by RaidLevelTable and
        /// VolumeLayoutAction.
        /// </summary>
        public uint StripSize { get; set; }
        public double PercentComplete { get; set; }
        /// <summary>
        /// Both dates hold default(DateTime) until the data source assigns them.
        /// </summary>
        public DateTime LastVerifyDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public uint VerifyErrors { get; set; }
        public uint VerifyBadBlocks { get; set; }
        public VolumeCacheState CacheState { get; set; }
        public bool SystemVolume { get; set; }
        public bool Busy { get; set; }
        public bool Initialized { get; set; }
        public uint PhysicalSectorSize { get; set; }
        public uint LogicalSectorSize { get; set; }
        public bool IsNVCache { get; set; }
        public bool IsAccelerated { get; set; }
        public bool IsExtraSpaceVol { get; set; }
        public uint AccelerationMode { get; set; }
        public double AccelModeChangePercentDone { get; set; }
    }
}
