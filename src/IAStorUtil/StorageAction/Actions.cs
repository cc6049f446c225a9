/*
 * Defines the concrete action messages that a client sends through IStorageAction.ApplyAction.
 * Classes derived from HandleAction name one device by the inherited Handle, and most of them add
 * no members, so they differ only by type. The classes derived straight from BaseAction are
 * system-wide or carry their own ids. VolumeLayoutAction gathers the layout fields shared by
 * creating and changing a volume. Every class is marked serializable, which lets it cross the
 * remoting boundary by value.
 */
using System;
using System.Collections.Generic;
using IAStorCommon;
using Middleware;

namespace IAStorUtil.StorageAction
{
    [Serializable]
    public class ArrayDisableWriteCache : HandleAction
    {
    }

    [Serializable]
    public class ArrayEnableWriteCache : HandleAction
    {
    }

    [Serializable]
    public class DiskMarkAsSpare : HandleAction
    {
    }

    [Serializable]
    public class DiskMarkAsNormal : HandleAction
    {
    }

    [Serializable]
    public class DiskResetSmart : HandleAction
    {
    }

    [Serializable]
    public class DiskReset : HandleAction
    {
    }

    [Serializable]
    public class DiskSetSmart : HandleAction
    {
    }

    [Serializable]
    public class DiskClaim : HandleAction
    {
    }

    [Serializable]
    public class DiskMarkAsFailed : HandleAction
    {
    }

    [Serializable]
    public class DiskMarkOnline : HandleAction
    {
    }

    [Serializable]
    public class DiskMarkOffline : HandleAction
    {
    }

    [Serializable]
    public class VolumeInitParity : HandleAction
    {
    }

    [Serializable]
    public class VolumeIrrtBreak : HandleAction
    {
    }

    [Serializable]
    public class VolumeIrrtSwapDisks : HandleAction
    {
    }

    [Serializable]
    public class VolumeIrrtSync : HandleAction
    {
    }

    [Serializable]
    public class VolumeIrrtToggleManualSync : HandleAction
    {
    }

    [Serializable]
    public class VolumeIrrtToggleMountPartner : HandleAction
    {
    }

    [Serializable]
    public class VolumeAbortMigration : HandleAction
    {
    }

    [Serializable]
    public class VolumeRecover : HandleAction
    {
    }

    [Serializable]
    public class VolumeDelete : HandleAction
    {
    }

    [Serializable]
    public class PortLocate : HandleAction
    {
    }

    [Serializable]
    public class NVCacheDisassociate : HandleAction
    {
    }

    /// <summary>
    /// This derives from BaseAction rather than HandleAction, so it carries no device handle at
    /// all.
    /// </summary>
    [Serializable]
    public class SystemRefreshPartitionInfo : BaseAction
    {
    }

    [Serializable]
    public class SystemRescan : BaseAction
    {
    }

    /// <summary>
    /// NewSize is a bare number, with no unit or range check in this class.
    /// </summary>
    [Serializable]
    public class SystemSetVolCacheSize : BaseAction
    {
        public uint NewSize { get; set; }
    }

    /// <summary>
    /// This names its volume by VolumeId instead of an inherited Handle. NewMode is a raw number,
    /// and these classes define no names for its values.
    /// </summary>
    [Serializable]
    public class NVCacheSetMode : BaseAction
    {
        public uint VolumeId { get; set; }
        public uint NewMode { get; set; }
    }

    /// <summary>
    /// This names its disk by DiskId; like NVCacheSetMode, it carries NewMode as a raw number.
    /// </summary>
    [Serializable]
    public class NVCacheAccelerateDisk : BaseAction
    {
        public uint DiskId { get; set; }
        public uint NewMode { get; set; }
    }

    /// <summary>
    /// What a volume creation or change lays out.
    /// </summary>
    [Serializable]
    public abstract class VolumeLayoutAction : BaseAction
    {
        /// <summary>
        /// This uses the middleware's RaidLevel, unlike RaidLevelTable and VolumeTable, which use
        /// the service's RaidType and a RaidLevelId.
        /// </summary>
        public RaidLevel RaidLevel { get; set; }
        public string VolumeName { get; set; }
        public uint Size { get; set; }
        public StripSize StripSize { get; set; }
        /// <summary>
        /// This has no initializer, so it stays null until the client assigns a list.
        /// </summary>
        public LinkedList<uint> NonSourceDisks { get; set; }
        public bool ValidateOnly { get; set; }
    }

    [Serializable]
    public class VolumeCreate : VolumeLayoutAction
    {
        /// <summary>
        /// Unlike VolumeModify, which names its volume by Source, creation takes a SourceDisk and a
        /// flag for an NV cache volume.
        /// </summary>
        public uint SourceDisk { get; set; }
        public bool IsNVCacheVolCreate { get; set; }
    }

    [Serializable]
    public class VolumeModify : VolumeLayoutAction
    {
        public uint Source { get; set; }
    }

    [Serializable]
    public class VolumeIrrtCreate : VolumeLayoutAction
    {
        public uint SourceDisk { get; set; }
        public uint MasterDisk { get; set; }
        public bool ManualSyncMode { get; set; }
    }

    /// <summary>
    /// Repair is false unless the client sets it, so an unset flag asks for a verify without
    /// repair.
    /// </summary>
    [Serializable]
    public class VolumeVerifyParity : HandleAction
    {
        public bool Repair { get; set; }
    }

    /// <summary>
    /// This derives from BaseAction rather than HandleAction and names both the volume and the disk
    /// it rebuilds onto by handle.
    /// </summary>
    [Serializable]
    public class VolumeRebuild : BaseAction
    {
        public uint VolumeHandle { get; set; }
        public uint DiskHandle { get; set; }
    }

    [Serializable]
    public class DiskUnlock : HandleAction
    {
        public string Password { get; set; }
    }

    /// <summary>
    /// ReadPolicy is a bare number, while WritePolicy uses the middleware's VolumeCacheWritePolicy
    /// enum.
    /// </summary>
    [Serializable]
    public class VolumeSetCachePolicy : HandleAction
    {
        public uint ReadPolicy { get; set; }
        public VolumeCacheWritePolicy WritePolicy { get; set; }
    }

    [Serializable]
    public class VolumeSetCoalescerPolicy : HandleAction
    {
        public bool ReadPolicyEnable { get; set; }
        public bool WritePolicyEnable { get; set; }
    }
}
