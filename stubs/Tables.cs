// Stand-in for the middleware layer over the RAID driver (a device, not rebuilt here): the tables
// that the state file holds, with the fields that the service reads.
using IAStorUtil;

namespace Middleware
{
    public struct SoftwareVerTable
    {
        public uint majorVersion;
        public uint minorVersion;
        public uint hotfixNumber;
        public uint buildNumber;
    }

    public struct HardwareVerTable
    {
        /// <summary>The controller's PCI device id.</summary>
        public ushort deviceId;
    }

    public class VersionTable
    {
        public SoftwareVerTable oromVer;
        public SoftwareVerTable driverVer;
        public SoftwareVerTable libVer;
        public HardwareVerTable hardwareVer;
        public uint disksPerArray;
        public uint totalDisksSupported;
        public uint volumesPerArray;
        public uint volumesPerHba;
        public bool flagRaidEnabled;
        public bool flagLocateLed;
        public bool flagTurboMemSupported;
        public bool attribNvcSupported;
        public bool attribTwoTbVol;
        public bool attribTwoTbDisk;
        public bool capDisableESata;
        public bool capHddPassword;
        public bool capEncryption;
        public bool supportEmailNotification;
        public bool PerformanceMode;
        public bool Allow2TbMigr;
    }

    public class DeviceTable
    {
        public uint deviceHandle;
        public DeviceType type;
        public string serialNo;
    }

    public class DeviceArrayTable : DeviceTable
    {
        public ArrayState state;
        public uint totalMB;
        public uint freeMB;
        public bool writeCacheOn;
        public bool encryption;
        public uint minDiskSizeHigh;
        public uint minDiskSizeLow;
    }

    public class DeviceVolumeTable : DeviceTable
    {
        public uint arrayHandle;
        public RaidLevel raidLevel;
        public VolumeState state;
        public IrrtSubstate volumeSubState;
        public ClonenGoSetting cngSetting;
        public uint totalMB;
        /// <summary>Strip size in kB.</summary>
        public uint stripSize;
        public uint migrProgress;
        public uint migrRange;
        public uint verifyErrors;
        public uint verifyBadBlocks;
        public VolumeCacheWritePolicy cacheWritePolicy;
        public bool systemVolume;
        public bool initialized;
        public uint physSectorSize;
        public uint logSectorSize;
        public bool isNVCache;
        public bool isAccelerated;
        public bool isExtraSpaceVol;
    }

    public class DeviceDiskTable : DeviceTable
    {
        public uint arrayHandle;
        public uint portHandle;
        public string altSerialNo;
        public string model;
        public string firmware;
        public DiskState state;
        public DiskUsage usage;
        public uint totalMB;
        public uint diskSizeHigh;
        public uint diskSizeLow;
        public uint usedPartitionSpaceInMB;
        public bool masterDisk;
        public bool writeCacheOn;
        public bool atapiDevice;
        public bool systemDisk;
        public bool ncqSupport;
        public uint ncqDepth;
        public uint currentSpeed;
        public uint physSectorSize;
        public uint logSectorSize;
        public uint encryptionState;
        public bool encryptionMigrating;
        public bool passwordLimitReached;
        public uint security;
        public bool isSsd;
        public PartitionType partitionType;
        public bool hasPartition;
        public bool spaceForMetadata;
    }

    public struct ScsiId
    {
        public byte controller;
        public byte port;
        public byte device;
        public byte lun;
    }

    public class DevicePortTable : DeviceTable
    {
        public ScsiId scsiId;
        public bool external;
        public bool hotPlugCap;
        public bool interlock;
        public bool coldPresDet;
        public bool populated;
        public bool multiplier;
    }

    public class DeviceNVCacheTable : DeviceTable
    {
        public uint accelVolHandle;
        public uint volUsedAsCache;
        public uint cacheSize;
        public uint nvcMode;
        public uint cacheHealth;
        public uint numDirtyFrames;
        public uint numDirtyFramesAtStartOfTransition;
    }

    public struct RaidLevelSupport
    {
        public bool Raid_0;
        public bool Raid_1;
        public bool Raid_10;
        public bool Raid_1E;
        public bool Raid_5;
        public bool Raid_CnG;
        public bool Raid_SDR0;
    }

    public struct StripSizeSupport
    {
        public bool StripSize2kB;
        public bool StripSize4kB;
        public bool StripSize8kB;
        public bool StripSize16kB;
        public bool StripSize32kB;
        public bool StripSize64kB;
        public bool StripSize128kB;
        public bool StripSize256kB;
        public bool StripSize512kB;
        public bool StripSize1MB;
        public bool StripSize2MB;
        public bool StripSize4MB;
        public bool StripSize8MB;
        public bool StripSize16MB;
        public bool StripSize32MB;
        public bool StripSize64MB;
    }

    public class RaidLevelTable
    {
        /// <summary>The level this table describes; the state store keys it by this number.</summary>
        public RaidLevel raidLevel;
        public uint minDisks;
        public uint maxDisks;
        public bool oddDiskCount;
        public bool evenDiskCount;
        /// <summary>Strip sizes in kB.</summary>
        public uint defaultStripSize;
        public uint defaultSsdStripSize;
        public StripSizeSupport stripSizeSupport;
        public RaidLevelSupport migrSupport;
        public RaidLevelSupport migrDiskAdd;
    }
}
