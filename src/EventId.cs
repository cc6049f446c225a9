/*
 * Gives disk and volume events fixed numeric codes, with disk events starting at 7000 and volume
 * events at 7201.
 */
namespace IAStorDataMgr
{
    public enum EventId
    {
        /// <summary>
        /// Each value is set explicitly, so reordering or inserting members leaves every existing
        /// code unchanged.
        /// </summary>
        DiskAdded = 7000,
        DiskRemoved = 7001,
        DiskSmartEvent = 7002,
        DiskFailed = 7004,
        DiskUnlocked = 7005,
        DiskMissing = 7006,
        VolumeDetected = 7201,
        VolumeFailed = 7205,
        VolumeDegraded = 7206,
        RebuildComplete = 7207,
        VerifyStop = 7208,
        VerifyAndRepairStarted = 7209,
        VolumeRecoveryDiskFailed = 7210,
        VolumeMasterDiskFailed = 7211,
        VolumeMasterDiskDataInvalid = 7212,
        VolumeRecoveryDiskDataInvalid = 7213,
        VolumeNotPresent = 7214,
        VolumeUnlocked = 7215,
        SyncingComplete = 7216,
        SyncingStarted = 7217,
        ReverseSyncComplete = 7218,
        ReverseSyncStarted = 7219,
        InitializeStarted = 7220,
        MigrationComplete = 7221,
        MigrationStarted = 7222,
        VerifyAndFixStop = 7223,
        VerifyStarted = 7224,
        RebuildStart = 7225,
        VolumeInitializeComplete = 7226,
        /// <summary>
        /// Zero is default(EventId), so an unset field or a cast of 0 reads as UnknownEvent.
        /// </summary>
        UnknownEvent = 0,
    }
}
