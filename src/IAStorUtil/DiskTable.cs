/*
 * One disk's row in the storage data model. It carries identity strings, its place among arrays,
 * ports and controllers, sizes, and several state, cache, encryption and acceleration fields. It
 * is marked serializable so it can reach clients by value in SystemData.Disks.
 */
using System;

namespace IAStorUtil
{
    [Serializable]
    public class DiskTable
    {
        public uint Id { get; set; }
        /// <summary>
        /// OfflineArrayTranslator compares this with ArrayTable.Id and sets State to Offline on
        /// every disk whose array is offline.
        /// </summary>
        public uint ArrayId { get; set; }
        public uint PortId { get; set; }
        public uint ControllerId { get; set; }
        public string SerialNo { get; set; }
        public string AltSerialNo { get; set; }
        public string DiskModel { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// State is the service's view and translators may overwrite it; RawState and RawUsage
        /// below keep the values in the middleware's own enums.
        /// </summary>
        public DiskState State { get; set; }
        public DiskUsage Usage { get; set; }
        public Middleware.DiskState RawState { get; set; }
        public Middleware.DiskUsage RawUsage { get; set; }
        /// <summary>
        /// TotalMB is a uint count of megabytes, while SizeInBytes is a ulong: a uint byte count
        /// would top out at 4294967295, just under 4 GB.
        /// </summary>
        public uint TotalMB { get; set; }
        public ulong SizeInBytes { get; set; }
        public uint UsedPartitionSpaceInMB { get; set; }
        public bool MasterDisk { get; set; }
        public uint DiskIndex { get; set; }
        public bool WriteCacheEnabled { get; set; }
        public bool AtapiDevice { get; set; }
        public bool SystemDisk { get; set; }
        public bool NcqSupport { get; set; }
        public uint NcqDepth { get; set; }
        public uint CurrentSpeed { get; set; }
        public uint PhysSectorSize { get; set; }
        public uint LogSectorSize { get; set; }
        public uint EncryptState { get; set; }
        public bool EncryptStateChanging { get; set; }
        public bool PasswordLimitReached { get; set; }
        public uint LockSecuritySettings { get; set; }
        public bool IsSsd { get; set; }
        public PartitionType DiskPartitionType { get; set; }
        public bool HasPartition { get; set; }
        public bool HasSpaceForMetadata { get; set; }
        public bool IsAccelerated { get; set; }
        public uint AccelerationMode { get; set; }
        public double AccelModeChangePercentDone { get; set; }
    }
}
