// Stand-in for the middleware layer over the RAID driver (a device, not rebuilt here): the
// parameter structures of the actions that take more than a device handle.
using System.Collections.Generic;

namespace Middleware
{
    public struct NvcModeActionParams
    {
        public ActionType actionType;
        public uint deviceHandle;
        public uint newMode;
    }

    public struct VolumeActionCreateModify
    {
        public ActionType actionType;
        public uint handle;
        public VolumeActionValidate validate;
        public RaidLevel raidLevel;
        public string name;
        public uint sizeMb;
        /// <summary>Strip size in kB.</summary>
        public ushort stripSize;
        public uint sourceHandle;
        public LinkedList<uint> diskHandles;
        public bool isNvCacheVolCreate;
        public ClonenGoSetting cngSetting;
        public uint cngMaster;
    }

    public struct VolumeActionVerify
    {
        public ActionType actionType;
        public uint handle;
        public bool doRepair;
    }

    public struct VolumeActionRebuild
    {
        public ActionType actionType;
        public uint handle;
        public uint diskHandle;
    }

    public struct DiskActionUnlock
    {
        public ActionType actionType;
        public uint handle;
        public string password;
    }

    public struct VolumeActionCachePolicy
    {
        public ActionType actionType;
        public uint handle;
        public uint cacheReadPolicy;
        public VolumeCacheWritePolicy cacheWritePolicy;
    }

    public struct VolumeActionCoalescerPolicy
    {
        public ActionType actionType;
        public uint handle;
        public VolumeCoalescerReadPolicy coalescerReadPolicy;
        public VolumeCoalescerWritePolicy coalescerWritePolicy;
    }

    public struct SystemActionSetVolCacheSize
    {
        public ActionType actionType;
        public uint handle;
        public uint cacheSize;
    }
}
