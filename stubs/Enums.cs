// Stand-in for the middleware layer over the RAID driver (a device, not rebuilt here): the enums
// that the service reads and writes. The numbers are this stand-in's own; IAStorUtil.VolumeState,
// RaidType and IAStorCommon.SdiError follow them.
namespace Middleware
{
    public enum IsdiError
    {
        None = 0,
        InvalidHandle = 1,
    }

    public enum ActionType
    {
        ArrayDisableWriteCache,
        ArrayEnableWriteCache,
        DiskMarkAsSpare,
        DiskMarkAsHealthy,
        DiskResetSmart,
        DiskReset,
        DiskSetSmart,
        DiskClaim,
        DiskMarkAsFailed,
        DiskMarkOnline,
        DiskMarkOffline,
        DiskUnlock,
        VolumeCreate,
        VolumeModify,
        VolumeDelete,
        VolumeVerify,
        VolumeRebuild,
        VolumeInitParity,
        VolumeIrrtBreak,
        VolumeIrrtSwapDisks,
        VolumeIrrtSync,
        VolumeIrrtToggleManualSync,
        VolumeIrrtToggleMountPartner,
        VolumeAbortMigration,
        VolumeHealthyRecover,
        VolumeSetCachePolicy,
        PortLocate,
        NVMSetCacheVolMode,
        NVMSetNVCacheMode,
        NVMDisassociate,
        SystemRefreshPartitionInfo,
        SystemSetVolCacheSize,
        SystemRescan,
    }

    public enum DeviceType
    {
        DevTypeArray,
        DevTypeVolume,
        DevTypeDisk,
        DevTypePort,
        DevTypeNVCache,
    }

    public enum ArrayState
    {
        ArrStateNormal,
        ArrStateVerifying,
        ArrStateVerifyingFix,
        ArrStateSyncing,
        ArrStateCloning,
        ArrStateIrrtSyncing,
        ArrStateOffline,
    }

    public enum VolumeState
    {
        VolStateNormal = 0,
        VolStateDegraded = 1,
        VolStateFailed = 2,
        VolStateVerify = 3,
        VolStateIrrtInconsistency = 4,
        VolStateMigration = 5,
        VolStateRebuild = 6,
        VolStateVerifyWithFix = 7,
        VolStateUninitialized = 8,
        VolStatePartiallyOptimized = 9,
        VolStateNonRedundant = 10,
        VolStateCheckpoint = 11,
        VolStatePartNotSupported = 12,
        VolStateMigrationPaused = 13,
        VolStateIrrtStaleMem = 14,
        VolStateRecoveryDenied = 15,
        VolStateIrrtOffline = 16,
    }

    public enum DiskState
    {
        Normal,
        Missing,
        Offline,
        FailedMediaError,
        Unsupported,
        NonRaid,
        Member,
        FailedHotswap,
        ForeignDisk,
        MemberOfMultiple,
    }

    public enum DiskUsage
    {
        NoUsage,
        Standby,
        Available,
        Foreign,
        Failed,
        MissingUsage,
        Dup,
        ReplacedUsage,
    }

    public enum PartitionType
    {
        None,
        GPT,
        MBR,
    }

    /// <summary>
    /// RaidUnsupported is what the driver reports for a level that it does not support.
    /// </summary>
    public enum RaidLevel
    {
        Raid0 = 0,
        Raid1 = 1,
        Raid5 = 5,
        Raid10 = 10,
        Raid1E = 11,
        RaidCnG = 12,
        RaidSdr0 = 13,
        RaidUnsupported = 255,
    }

    public enum ClonenGoSetting
    {
        Auto,
        Manual,
        CnG_Supported_Only,
    }

    public enum VolumeCacheWritePolicy
    {
        UnknownWritePolicy,
        WriteBackCacheOn,
        WriteThroughCacheOn,
        WriteBackCacheOff,
        WriteThroughCacheOff,
    }

    public enum VolumeCoalescerReadPolicy
    {
        Disabled,
        Enabled,
    }

    public enum VolumeCoalescerWritePolicy
    {
        Disabled,
        Enabled,
    }

    public enum VolumeActionValidate
    {
        Validate,
        ValidateOnly,
        ModifyValidateOnly,
    }
}
