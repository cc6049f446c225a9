/*
 * Carries out storage actions by sending each BaseAction to a private static ApplyAction overload,
 * chosen through reflection by the action's runtime type, and reports whether the middleware
 * returned no error. Each overload turns the action's fields into a call to Isdi.applyAction,
 * either as an action type plus a single handle or as a filled-in parameter structure passed by
 * reference. If a disk action targets a disk that NvcacheTranslator has mapped from a single-disk
 * RAID0 volume, it becomes the matching volume operation on that volume's ID. One shared instance
 * is created lazily, and the overload found for each type is cached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IAStorCommon;
using IAStorUtil.StorageAction;
using Middleware;


namespace IAStorDataMgr
{
    /// <summary>
    /// A concrete implementation that performs actions requested on the Storage Information
    /// </summary>
    public class StorageActions : IStorageAction
    {
        /// <summary>
        /// Created on first access to SingletonInstance and reused for every later call.
        /// </summary>
        private static StorageActions singletonInstance;
        private static readonly object mutexObj = new object();

        /// <summary>
        /// Caches the private ApplyAction overload found for each action type, so reflection runs
        /// once per type. A type with no matching overload is stored as null, so later calls skip
        /// the lookup and return false. Calls from several client threads read and write it
        /// under its own lock.
        /// </summary>
        private Dictionary<Type, MethodInfo> mMap = new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// Constructor
        /// </summary>
        private StorageActions()
        {
        }

        /// <summary>
        /// Get Singleton instance for StorageActions
        /// </summary>
        public static StorageActions SingletonInstance
        {
            get
            {
                // The null check and the creation happen under the same lock, so concurrent first
                // callers cannot create two instances.
                lock (mutexObj)
                {
                    if (singletonInstance == null)
                    {
                        singletonInstance = new StorageActions();
                    }
                }

                return singletonInstance;
            }
        }

        /// <summary>
        /// Performs requested action
        /// </summary>
        /// <param name="action">BaseAction to perform</param>
        /// <returns>true if succeed</returns>
        public bool ApplyAction(BaseAction action)
        {
            // Stays false when no overload exists for the action type; in that case action.Error
            // is left untouched.
            bool success = false;
            MethodInfo method;

            // The runtime type, not BaseAction, is the parameter type in the lookup below, so each
            // concrete action class is routed to the overload declared for it.
            Type type = action.GetType();
            lock (mMap)
            {
                if (!mMap.TryGetValue(type, out method))
                {
                    // Only non-public methods are searched, so this public BaseAction method is
                    // never a candidate and cannot call itself; GetMethod returns null when no
                    // overload matches.
                    method = GetType().GetMethod("ApplyAction",
                            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static,
                        null,
                        CallingConventions.Any,
                        new Type[] { type },
                            null);
                    // Null results are cached too, so an unsupported type costs one reflection
                    // lookup in total.
                    mMap[type] = method;
                }
            }

            if (method != null)
            {
                // The overloads are static, so the instance passed to Invoke is ignored; an
                // exception thrown inside an overload arrives wrapped in a
                // TargetInvocationException.
                SdiError error = (SdiError)method.Invoke(this, new object[] { action });
                // Storing the error on the action lets the caller inspect the specific failure,
                // since the return value only says success or not.
                action.Error = error;

                success = (error == SdiError.None);
            }
            return success;
        }

        /// <summary>
        /// Single-handle actions like this one pass the action's Handle straight through with the
        /// matching ActionType.
        /// </summary>
        private static IsdiError ApplyAction(ArrayDisableWriteCache action)
        {
            return Isdi.applyAction(ActionType.ArrayDisableWriteCache, action.Handle);
        }

        private static IsdiError ApplyAction(ArrayEnableWriteCache action)
        {
            return Isdi.applyAction(ActionType.ArrayEnableWriteCache, action.Handle);
        }

        private static IsdiError ApplyAction(DiskMarkAsSpare action)
        {
            return Isdi.applyAction(ActionType.DiskMarkAsSpare, action.Handle);
        }

        private static IsdiError ApplyAction(DiskMarkAsNormal action)
        {
            // Find volume id by NVC mapping
            uint vId = NvcacheTranslator.GetSdr0VolumeId(action.Handle);
            // GetSdr0VolumeId returns 0 when the disk has no mapping. A nonzero ID means the disk
            // stands in for a single-disk RAID0 volume that the last translation pass removed, so
            // recovery must target that volume. For example, disk 5 mapped to volume 12 sends
            // VolumeHealthyRecover with 12, while an unmapped disk 5 sends DiskMarkAsHealthy with
            // 5.
            if (vId != 0)
            {
                return Isdi.applyAction(ActionType.VolumeHealthyRecover, vId);
            }
            else
            {
                return Isdi.applyAction(ActionType.DiskMarkAsHealthy, action.Handle);
            }
        }

        private static IsdiError ApplyAction(DiskResetSmart action)
        {
            return Isdi.applyAction(ActionType.DiskResetSmart, action.Handle);
        }

        private static IsdiError ApplyAction(DiskReset action)
        {
            return Isdi.applyAction(ActionType.DiskReset, action.Handle);
        }

        private static IsdiError ApplyAction(DiskSetSmart action)
        {
            return Isdi.applyAction(ActionType.DiskSetSmart, action.Handle);
        }

        private static IsdiError ApplyAction(DiskClaim action)
        {
            return Isdi.applyAction(ActionType.DiskClaim, action.Handle);
        }

        private static IsdiError ApplyAction(DiskMarkAsFailed action)
        {
            return Isdi.applyAction(ActionType.DiskMarkAsFailed, action.Handle);
        }

        private static IsdiError ApplyAction(DiskMarkOnline action)
        {
            return Isdi.applyAction(ActionType.DiskMarkOnline, action.Handle);
        }

        private static IsdiError ApplyAction(DiskMarkOffline action)
        {
            return Isdi.applyAction(ActionType.DiskMarkOffline, action.Handle);
        }
        
        private static IsdiError ApplyAction(VolumeInitParity action)
        {
            return Isdi.applyAction(ActionType.VolumeInitParity, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeIrrtBreak action)
        {
            return Isdi.applyAction(ActionType.VolumeIrrtBreak, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeIrrtSwapDisks action)
        {
            return Isdi.applyAction(ActionType.VolumeIrrtSwapDisks, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeIrrtSync action)
        {
            return Isdi.applyAction(ActionType.VolumeIrrtSync, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeIrrtToggleManualSync action)
        {
            return Isdi.applyAction(ActionType.VolumeIrrtToggleManualSync, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeIrrtToggleMountPartner action)
        {
            return Isdi.applyAction(ActionType.VolumeIrrtToggleMountPartner, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeAbortMigration action)
        {
            return Isdi.applyAction(ActionType.VolumeAbortMigration, action.Handle);
        }

        /// <summary>
        /// Uses the same middleware action as the mapped-disk branch of the DiskMarkAsNormal
        /// overload.
        /// </summary>
        private static IsdiError ApplyAction(VolumeRecover action)
        {
            return Isdi.applyAction(ActionType.VolumeHealthyRecover, action.Handle);
        }

        private static IsdiError ApplyAction(PortLocate action)
        {
            return Isdi.applyAction(ActionType.PortLocate, action.Handle);
        }

        private static IsdiError ApplyAction(SystemRefreshPartitionInfo action)
        {
            // A system-wide action, so the handle argument is 0.
            return Isdi.applyAction(ActionType.SystemRefreshPartitionInfo, 0);
        }

        /// <summary>
        /// Always sends the volume form of the mode change; disks go through the
        /// NVCacheAccelerateDisk overload instead.
        /// </summary>
        private static IsdiError ApplyAction(NVCacheSetMode action)
        {
            NvcModeActionParams p = new NvcModeActionParams();
            p.deviceHandle = action.VolumeId;
            p.newMode = action.NewMode;
            p.actionType = ActionType.NVMSetCacheVolMode;

            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(NVCacheAccelerateDisk action)
        {
            NvcModeActionParams p = new NvcModeActionParams();
            uint volId = NvcacheTranslator.GetSdr0VolumeId(action.DiskId);
            // A zero volume ID means a plain disk, which takes the disk-level NVCache mode action.
            // A mapped disk uses its volume ID with the volume-level mode action, as
            // NVCacheSetMode does. The new mode is set after the branch because it applies to both
            // cases.
            if (volId == 0)
            {
                p.deviceHandle = action.DiskId;
                p.actionType = ActionType.NVMSetNVCacheMode;
            }
            else
            {
                p.deviceHandle = volId;
                p.actionType = ActionType.NVMSetCacheVolMode;
            }
            p.newMode = action.NewMode;

            return Isdi.applyAction(ref p);
        }
        
        private static IsdiError ApplyAction(NVCacheDisassociate action)
        {
            return Isdi.applyAction(ActionType.NVMDisassociate, action.Handle);
        }      

        private static IsdiError ApplyAction(VolumeModify action)
        {
            VolumeActionCreateModify p = new VolumeActionCreateModify();

            p.handle = 0;
            p.raidLevel = action.RaidLevel;
            p.cngSetting = ClonenGoSetting.Auto; // not used in modify so just use default
            // The disk list is copied into a new LinkedList, so later changes to the action's
            // collection do not affect the request.
            p.diskHandles = new LinkedList<uint>(action.NonSourceDisks);
            p.name = action.VolumeName;
            p.sizeMb = action.Size;
            p.sourceHandle = action.Source;
            // The cast keeps only the low 16 bits, so StripSize must fit within 0 to 65535.
            p.stripSize = (ushort)action.StripSize;
            p.actionType = ActionType.VolumeModify;
            // Modify has its own validate-only value, unlike the create overloads, which use
            // ValidateOnly.
            p.validate = action.ValidateOnly ? VolumeActionValidate.ModifyValidateOnly : VolumeActionValidate.Validate;

            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(VolumeCreate action)
        {
            VolumeActionCreateModify p = new VolumeActionCreateModify();

            p.handle = 0;
            p.actionType = ActionType.VolumeCreate;
            p.raidLevel = action.RaidLevel;
            p.diskHandles = new LinkedList<uint>(action.NonSourceDisks);
            p.name = action.VolumeName;
            p.sizeMb = action.Size;
            p.sourceHandle = action.SourceDisk;
            p.stripSize = (ushort)action.StripSize;
            // Passes through whether the new volume is an NVCache volume; the VolumeIrrtCreate
            // overload below does not set this.
            p.isNvCacheVolCreate = action.IsNVCacheVolCreate;

            p.validate = !action.ValidateOnly ? VolumeActionValidate.Validate : VolumeActionValidate.ValidateOnly;

            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(VolumeIrrtCreate action)
        {
            VolumeActionCreateModify p = new VolumeActionCreateModify();

            p.handle = 0;
            // Shares the VolumeCreate action type with plain volume creation; what differs is the
            // master disk and the sync setting.
            p.actionType = ActionType.VolumeCreate;
            p.raidLevel = action.RaidLevel;
            p.cngMaster = action.MasterDisk;
            p.sourceHandle = action.SourceDisk;
            if (action.ManualSyncMode)
            {
                p.cngSetting = ClonenGoSetting.Manual;
            }
            else
            {
                p.cngSetting = ClonenGoSetting.Auto;
            }
            p.diskHandles = new LinkedList<uint>(action.NonSourceDisks);
            p.name = action.VolumeName;
            p.sizeMb = action.Size;
            p.stripSize = (ushort)action.StripSize;

            p.validate = !action.ValidateOnly ? VolumeActionValidate.Validate : VolumeActionValidate.ValidateOnly;

            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(VolumeVerifyParity action)
        {
            VolumeActionVerify p = new VolumeActionVerify();
            p.doRepair = action.Repair;
            p.handle = action.Handle;
            p.actionType = ActionType.VolumeVerify;
            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(VolumeDelete action)
        {
            return Isdi.applyAction(ActionType.VolumeDelete, action.Handle);
        }

        private static IsdiError ApplyAction(VolumeRebuild action)
        {
            VolumeActionRebuild p = new VolumeActionRebuild();
            p.handle = action.VolumeHandle;
            p.actionType = ActionType.VolumeRebuild;
            // Takes both a volume handle and a disk handle, unlike the single-handle actions.
            p.diskHandle = action.DiskHandle;
            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(DiskUnlock action)
        {
            DiskActionUnlock p = new DiskActionUnlock();
            p.handle = action.Handle;
            p.actionType = ActionType.DiskUnlock;
            p.password = action.Password;
            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(VolumeSetCachePolicy action)
        {
            VolumeActionCachePolicy p = new VolumeActionCachePolicy();
            p.cacheReadPolicy = action.ReadPolicy;
            p.cacheWritePolicy = action.WritePolicy;
            p.handle = action.Handle;
            p.actionType = ActionType.VolumeSetCachePolicy;
            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(VolumeSetCoalescerPolicy action)
        {
            VolumeActionCoalescerPolicy p = new VolumeActionCoalescerPolicy();
            // The action's booleans are mapped to the middleware's enabled and disabled enum
            // values, separately for read and write.
            if (action.ReadPolicyEnable)
                p.coalescerReadPolicy = VolumeCoalescerReadPolicy.Enabled;
            else
                p.coalescerReadPolicy = VolumeCoalescerReadPolicy.Disabled;

            if (action.WritePolicyEnable)
                p.coalescerWritePolicy = VolumeCoalescerWritePolicy.Enabled;
            else
                p.coalescerWritePolicy = VolumeCoalescerWritePolicy.Disabled;

            p.handle = action.Handle;
            p.actionType = ActionType.VolumeSetCachePolicy;
            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(SystemSetVolCacheSize action)
        {
            SystemActionSetVolCacheSize p = new SystemActionSetVolCacheSize();
            // A system-wide setting, so no device handle is passed.
            p.handle = 0;
            p.actionType = ActionType.SystemSetVolCacheSize;
            p.cacheSize = action.NewSize;
            return Isdi.applyAction(ref p);
        }

        private static IsdiError ApplyAction(SystemRescan action)
        {
            // Like the other system actions, the handle is 0.
            return Isdi.applyAction(ActionType.SystemRescan, 0);
        }
    }
}
