namespace IAStorUtil
{
    /// <summary>
    /// Volume states. The members up to irrt_offline carry the numbers of Middleware.VolumeState,
    /// which DataTranslator casts by number; the rest are the service's own.
    /// </summary>
    public enum VolumeState
    {
        normal = 0,
        degraded = 1,
        failed = 2,
        verify = 3,
        /// <summary>The middleware's IRRT inconsistency state.</summary>
        out_of_sync = 4,
        migration = 5,
        rebuild = 6,
        verify_with_fix = 7,
        uninitialized = 8,
        partially_optimized = 9,
        non_redundant = 10,
        checkpoint = 11,
        part_not_supported = 12,
        migration_paused = 13,
        irrt_stale_mem = 14,
        recovery_denied = 15,
        irrt_offline = 16,

        // Recovery volumes in manual update mode.
        DegradedDiskExcluded = 100,
        DegradedRecoveryDiskDegraded,
        DegradedRecoveryDiskMissing,
        DegradedOutOfSyncMetadataMismatch,
        RebuildInProgressRecoveryDisk,
        VerifyLogsRecoveryDiskExcluded,
        VerifyLogsRecoveryDiskDegraded,
        VerifyLogsMasterDiskExcluded,
        VerifyLogsMasterDiskDegraded,
        NormalOutOfSyncMasterExcluded,
        NormalOutOfSyncMasterDegraded,
        NormalOutOfSyncMasterMissing,
        NormalManualSync_IrrtOk,
        OutOfSyncMasterBad,

        // Recovery volumes in continuous update mode.
        out_of_sync_at_normal = 200,
        out_of_sync_at_recovery_excluded,
        out_of_sync_at_recovery_degraded,
        out_of_sync_at_recovery_missing,
        out_of_sync_at_master_excluded,
        out_of_sync_at_master_degraded,
        out_of_sync_at_master_missing,
        rebuild_in_progress,
        verify_logs_recovery_excluded,
        verify_logs_recovery_degraded,
        verify_logs_master_excluded,
        verify_logs_master_degraded,

        Partial = 300,
        NormalMarkedDegraded,
        RSTe_UnsupportedRAIDType,
        unknown,
    }

    /// <summary>
    /// Disk states. The lower-case names that the IRRT rules compare are the same members as the
    /// states that DataTranslator sets.
    /// </summary>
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
        OfflineNoSpace,
        MarkedNonSync,
        degraded,
        excluded,
        bad_block,
        detached,
        unknown,
        normal = Normal,
        missing = Missing,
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
        IsRaidVolDisk,
    }

    public enum PartitionType
    {
        None,
        GPT,
        MBR,
    }

    /// <summary>
    /// RAID types, numbered as Middleware.RaidLevel, which DataTranslator casts by number.
    /// </summary>
    public enum RaidType
    {
        Raid0Stripe = 0,
        Raid1Mirror = 1,
        Raid5Parity = 5,
        Raid10Mirrored = 10,
        Raid1EMirroredSpan = 11,
        RaidCloneSpan = 12,
        RaidRSTeNoVolume = 13,
        SingleVolume = 14,
        /// <summary>A level that the driver does not support.</summary>
        Unknown = 255,
        Raid0 = Raid0Stripe,
        Recovery = RaidCloneSpan,
    }

    public enum VolumeCacheState
    {
        On,
        Off,
        WriteThrough,
    }

    /// <summary>
    /// What a recovery (IRRT) volume is doing.
    /// </summary>
    public enum IrrtSubstate
    {
        Nothing,
        UpdateMask,
        UpdateLogs,
        Rebuild,
        Verify,
        VerifyLogs,
        VerifyMerge,
    }
}
