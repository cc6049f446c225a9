/*
 * Rewrites the State of each recovery-type volume in a SystemData snapshot into a more specific
 * state, based on the states of the volume's master and recovery disks and on its IrrtDetail
 * substate. Translate walks the volumes and skips any whose raid level is not Recovery. For the
 * rest it gathers the two disk states for the volume's array, maps detached to degraded, and
 * passes them to one of two rule tables, chosen by IsManualSync. Both tables are ordered else-if
 * chains where the first matching rule wins, and a bad_block disk counts the same as a normal one.
 * An unmatched failed or degraded volume becomes unknown, while any other unmatched state is
 * passed through unchanged.
 */
using IAStorUtil;

namespace IAStorDataMgr
{
    public sealed class IrrtStateTranslator
    {
        /// <summary>
        /// The class holds no state and every member is static, so this private constructor keeps
        /// it from being instantiated; Translate is the only public entry point.
        /// </summary>
        private IrrtStateTranslator()
        {
        }

        /// <summary>
        /// Only volumes whose raid level is Recovery are rewritten; every other volume keeps its
        /// State exactly as it came in. A SystemData with no volumes is returned untouched.
        /// </summary>
        public static SystemData Translate(SystemData dataIn)
        {
            // The volumes in dataIn are changed in place, and the same object is returned.
            RaidLevelTable raidLevel;

            foreach (VolumeTable volume in dataIn.Volumes)
            {
                // The raid level is found through the volume's RaidLevelId, and the decision rests
                // on that table's RaidLevel field, not on the id itself.
                raidLevel = dataIn.GetRaidLevelById(volume.RaidLevelId);

                if (raidLevel.RaidLevel == RaidType.Recovery)
                {
                    // Both states start as unknown and stay that way if no disk of that role
                    // belongs to the volume's array. No rule accepts unknown, so such a volume
                    // reaches the fallback, except for the rules that do not test that disk at
                    // all.
                    DiskState masterDiskState = DiskState.unknown;
                    DiskState recoveryDiskState = DiskState.unknown;

                    // get the state of the master & recovery volumes
                    foreach (DiskTable disk in dataIn.Disks)
                    {
                        // Every disk in the snapshot is scanned for each recovery volume, and a
                        // disk belongs to the volume when their ArrayId values match.
                        if (disk.ArrayId == volume.ArrayId)
                        {
                            // Any matching disk that is not flagged MasterDisk is taken as the
                            // recovery disk. If several disks of one role share the array, the
                            // last one in dataIn.Disks order sets the state.
                            if (disk.MasterDisk)
                            {
                                masterDiskState = disk.State;
                            }
                            else
                            {
                                recoveryDiskState = disk.State;
                            }
                        }
                    }

                    // if there is a detached disk in the IAStor.Data regardless
                    // of whether the disk is a recovery or master, it means there
                    // is a degraded recovery disk, so need to check for that
                    if (masterDiskState == DiskState.detached)
                    {
                        // detached means the disk is degraded.
                        masterDiskState = DiskState.degraded;
                    }
                    // None of the rules below test for detached, only for degraded, so this
                    // mapping is what lets a detached disk on either side reach the degraded rules
                    // instead of falling through.
                    if (recoveryDiskState == DiskState.detached)
                    {
                        // detached means the disk is degraded.
                        recoveryDiskState = DiskState.degraded;
                    }

                    // translate the missing state of the disks if any.
                    if (volume.IsManualSync)
                    {
                        // The current volume State is the incoming state and is overwritten with
                        // the result. IrrtDetail supplies the substate that separates, for
                        // example, UpdateMask from VerifyLogs.
                        volume.State = TranslateManualMode(masterDiskState, recoveryDiskState, volume.State, volume.IrrtDetail);
                    }
                    else
                    {
                        // Continuous mode uses the same inputs as manual mode but its own table,
                        // which yields the lower-case out_of_sync_at_* and verify_logs_* states.
                        volume.State = TranslateContinuousMode(masterDiskState, recoveryDiskState, volume.State, volume.IrrtDetail);
                    }
                }
            }

            // The same SystemData instance passed in is returned, so callers may chain the call or
            // ignore the return value.
            return dataIn;
        }

        /// <summary>
        /// Maps a manual-sync recovery volume to its reported state. Each branch tests master
        /// state, recovery state, incoming state and substate, so order only matters where branches
        /// leave a disk untested. Example: a master that was detached (now degraded), a normal
        /// recovery disk, stateIn failed and UpdateMask fall past every branch needing a normal or
        /// excluded master and land on NormalOutOfSyncMasterDegraded.
        /// </summary>
        private static VolumeState TranslateManualMode(
            DiskState masterState,
            DiskState recoveryState,
            VolumeState stateIn,
            IrrtSubstate irrtSubState
            )
        {
            // unknown is kept only when no branch matches and stateIn is failed or degraded; every
            // other path overwrites it.
            VolumeState stateOut = VolumeState.unknown;

            // Master=Normal, Recovery=Excluded, IrrtState=Degraded && IrrtSubState=UpdateMask
            if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.excluded)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.UpdateMask))
            {
                // An excluded recovery disk gives DegradedDiskExcluded under both UpdateMask and
                // UpdateLogs; only VerifyLogs gives a separate state.
                stateOut = VolumeState.DegradedDiskExcluded;
            }
            // Master=Normal, Recovery=Degraded, IrrtState=Degraded && IrrtSubState=UpdateMask
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.degraded)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.UpdateMask))
            {
                // A degraded recovery disk maps to DegradedRecoveryDiskDegraded under UpdateMask
                // and UpdateLogs, and to VerifyLogsRecoveryDiskDegraded under VerifyLogs.
                stateOut = VolumeState.DegradedRecoveryDiskDegraded;
            }
            // Master=Normal, Recovery=Missing, IrrtState=Degraded && IrrtSubState=UpdateMask
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.missing)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.UpdateMask))
            {
                // A missing recovery disk maps to DegradedRecoveryDiskMissing under UpdateMask,
                // VerifyLogs and UpdateLogs alike.
                stateOut = VolumeState.DegradedRecoveryDiskMissing;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Degraded && IrrtSubState=Rebuild || IrrtSubState=Verify
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.Rebuild || irrtSubState == IrrtSubstate.Verify))
            {
                // With both disks healthy and a Rebuild or Verify substate, the result is
                // RebuildInProgressRecoveryDisk whether stateIn is degraded, out_of_sync or
                // verify.
                stateOut = VolumeState.RebuildInProgressRecoveryDisk;
            }
            // Master=Normal, Recovery=Excluded, IrrtState=Degraded && IrrtSubState=VerifyLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.excluded)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.VerifyLogs))
            {
                stateOut = VolumeState.VerifyLogsRecoveryDiskExcluded;
            }
            // Master=Normal, Recovery=Degraded, IrrtState=Degraded && IrrtSubState=VerifyLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.degraded)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.VerifyLogs))
            {
                stateOut = VolumeState.VerifyLogsRecoveryDiskDegraded;
            }
            // Master=Normal, Recovery=Missing, IrrtState=Degraded && IrrtSubState=VerifyLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.missing)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.VerifyLogs))
            {
                stateOut = VolumeState.DegradedRecoveryDiskMissing;
            }
            // Master=Normal, Recovery=Excluded, IrrtState=Degraded && IrrtSubState=UpdateLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.excluded)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.UpdateLogs))
            {
                stateOut = VolumeState.DegradedDiskExcluded;
            }
            // Master=Normal, Recovery=Degraded, IrrtState=Degraded && IrrtSubState=UpdateLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.degraded)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.UpdateLogs))
            {
                stateOut = VolumeState.DegradedRecoveryDiskDegraded;
            }
            // Master=Normal, Recovery=Missing, IrrtState=Degraded && IrrtSubState=UpdateLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.missing)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.UpdateLogs))
            {
                stateOut = VolumeState.DegradedRecoveryDiskMissing;
            }
            // Master=Normal, IrrtState=Degraded && IrrtSubState=VerifyMerge
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (stateIn == VolumeState.degraded)
            && (irrtSubState == IrrtSubstate.VerifyMerge))
            {
                // This branch tests only the master disk, so the recovery state can be anything,
                // including unknown when no recovery disk matched the array.
                stateOut = VolumeState.DegradedOutOfSyncMetadataMismatch;
            }
            // Master=Excluded, Recovery=Normal, IrrtState=Failed && IrrtSubState=UpdateMask
            else if (masterState == DiskState.excluded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.UpdateMask))
            {
                // From here on, stateIn failed is paired with a healthy recovery disk and a master
                // that is excluded, degraded or missing, each mapped to a NormalOutOfSync state
                // under UpdateMask.
                stateOut = VolumeState.NormalOutOfSyncMasterExcluded;
            }
            // Master=Degraded, Recovery=Normal, IrrtState=Failed && IrrtSubState=UpdateMask
            else if (masterState == DiskState.degraded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.UpdateMask))
            {
                stateOut = VolumeState.NormalOutOfSyncMasterDegraded;
            }
            // Master=Missing, Recovery=Normal, IrrtState=Failed && IrrtSubState=UpdateMask
            else if (masterState == DiskState.missing
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.UpdateMask))
            {
                // Example: master missing, recovery bad_block, stateIn failed, UpdateMask gives
                // NormalOutOfSyncMasterMissing, because bad_block passes the healthy test.
                stateOut = VolumeState.NormalOutOfSyncMasterMissing;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Failed && IrrtSubState=Nothing
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.Nothing))
            {
                // With both disks healthy and the Nothing substate, the result is
                // NormalManualSync_IrrtOk for an incoming failed, out_of_sync or verify state.
                stateOut = VolumeState.NormalManualSync_IrrtOk;
            }
            // Master=Excluded, Recovery=Normal, IrrtState=Failed && IrrtSubState=VerifyLogs
            else if (masterState == DiskState.excluded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.VerifyLogs))
            {
                // Under VerifyLogs, an excluded or degraded master gets its own VerifyLogs state.
                stateOut = VolumeState.VerifyLogsMasterDiskExcluded;
            }
            // Master=Degraded, Recovery=Normal, IrrtState=Failed && IrrtSubState=VerifyLogs
            else if (masterState == DiskState.degraded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.VerifyLogs))
            {
                stateOut = VolumeState.VerifyLogsMasterDiskDegraded;
            }
            // Master=Missing, Recovery=Normal, IrrtState=Failed && IrrtSubState=VerifyLogs
            else if (masterState == DiskState.missing
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.VerifyLogs))
            {
                // A missing master under VerifyLogs gives the same NormalOutOfSyncMasterMissing as
                // under UpdateMask, not a VerifyLogs state.
                stateOut = VolumeState.NormalOutOfSyncMasterMissing;
            }
            else if ((recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.failed)
            && (irrtSubState == IrrtSubstate.VerifyMerge))
            {
                // Only the recovery disk is tested here, so any master state, including unknown or
                // missing, with a healthy recovery disk, stateIn failed and VerifyMerge reaches
                // OutOfSyncMasterBad.
                stateOut = VolumeState.OutOfSyncMasterBad;
            }
            // Master=Normal, Recovery=Normal, IrrtState=OutOfSync && IrrtSubState=Nothing
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.out_of_sync)
            && (irrtSubState == IrrtSubstate.Nothing))
            {
                // Out-of-sync and verify inputs are matched only when both disks are healthy; with
                // any other disk state they skip these branches and pass through unchanged.
                stateOut = VolumeState.NormalManualSync_IrrtOk;
            }
            // Master=Normal, Recovery=Normal, IrrtState=OutOfSync && IrrtSubState=Verify || IrrtSubState=Rebuild
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.out_of_sync)
            && (irrtSubState == IrrtSubstate.Verify || irrtSubState == IrrtSubstate.Rebuild))
            {
                stateOut = VolumeState.RebuildInProgressRecoveryDisk;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Verify && IrrtSubState=Nothing
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.verify)
            && (irrtSubState == IrrtSubstate.Nothing))
            {
                stateOut = VolumeState.NormalManualSync_IrrtOk;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Verify && IrrtSubState=Rebuild || IrrtSubState=Verify
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && (stateIn == VolumeState.verify)
            && (irrtSubState == IrrtSubstate.Rebuild || irrtSubState == IrrtSubstate.Verify))
            {
                stateOut = VolumeState.RebuildInProgressRecoveryDisk;
            }
            else if (!(stateIn == VolumeState.failed || stateIn == VolumeState.degraded))
            {
                // Example of the fallback: out_of_sync with an excluded master matches no branch
                // and is returned as out_of_sync. Failed with Nothing and a missing master also
                // matches none, but it stays unknown because failed is excluded here.
                stateOut = stateIn;
            }

            // The result is a branch's state, the unchanged input, or unknown for an unmatched
            // failed or degraded volume.
            return stateOut;
        }

        /// <summary>
        /// Continuous-sync counterpart of TranslateManualMode, with the branches in the same order
        /// but different result states. It has no VerifyMerge branches, so a degraded or failed
        /// volume with VerifyMerge comes out unknown, and any other state with VerifyMerge passes
        /// through.
        /// </summary>
        private static VolumeState TranslateContinuousMode(
            DiskState masterState,
            DiskState recoveryState,
            VolumeState stateIn,
            IrrtSubstate irrtSubState
            )
        {
            // As in manual mode, unknown survives only for an unmatched failed or degraded input.
            VolumeState stateOut = VolumeState.unknown;

            // Master=Normal, Recovery=Normal, IrrtState=Normal && IrrtSubState=UpdateMask
            if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.normal
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                // This branch returns normal, the same value the pass-through at the end would
                // give for a normal input, so it changes no result.
                stateOut = VolumeState.normal;
            }
            // Master=Normal, Recovery=Excluded, IrrtState=Degraded && IrrtSubState=UpdateMask
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.excluded
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                // An excluded recovery disk gives out_of_sync_at_recovery_excluded under
                // UpdateMask and UpdateLogs, and verify_logs_recovery_excluded under VerifyLogs.
                stateOut = VolumeState.out_of_sync_at_recovery_excluded;
            }
            // Master=Normal, Recovery=Degraded, IrrtState=Degraded && IrrtSubState=UpdateMask
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.degraded
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                stateOut = VolumeState.out_of_sync_at_recovery_degraded;
            }
            // Master=Normal, Recovery=Missing, IrrtState=Degraded && IrrtSubState=UpdateMask
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.missing
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                // A missing recovery disk gives out_of_sync_at_recovery_missing under UpdateMask,
                // VerifyLogs and UpdateLogs.
                stateOut = VolumeState.out_of_sync_at_recovery_missing;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Degraded && IrrtSubState=Rebuild || IrrtSubState=Verify
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.degraded
            && (irrtSubState == IrrtSubstate.Rebuild || irrtSubState == IrrtSubstate.Verify))
            {
                // With both disks healthy and a Rebuild or Verify substate, the result is
                // rebuild_in_progress for an incoming degraded, out_of_sync or verify state.
                stateOut = VolumeState.rebuild_in_progress;
            }
            // Master=Normal, Recovery=Excluded, IrrtState=Degraded && IrrtSubState=VerifyLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.excluded
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.VerifyLogs)
            {
                stateOut = VolumeState.verify_logs_recovery_excluded;
            }
            // Master=Normal, Recovery=Degraded, IrrtState=Degraded && IrrtSubState=VerifyLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.degraded
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.VerifyLogs)
            {
                stateOut = VolumeState.verify_logs_recovery_degraded;
            }
            // Master=Normal, Recovery=Missing, IrrtState=Degraded && IrrtSubState=VerifyLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.missing
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.VerifyLogs)
            {
                stateOut = VolumeState.out_of_sync_at_recovery_missing;
            }
            // Master=Normal, Recovery=Excluded, IrrtState=Degraded && IrrtSubState=UpdateLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.excluded
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.UpdateLogs)
            {
                stateOut = VolumeState.out_of_sync_at_recovery_excluded;
            }
            // Master=Normal, Recovery=Degraded, IrrtState=Degraded && IrrtSubState=UpdateLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.degraded
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.UpdateLogs)
            {
                stateOut = VolumeState.out_of_sync_at_recovery_degraded;
            }
            // Master=Normal, Recovery=Missing, IrrtState=Degraded && IrrtSubState=UpdateLogs
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && recoveryState == DiskState.missing
            && stateIn == VolumeState.degraded
            && irrtSubState == IrrtSubstate.UpdateLogs)
            {
                stateOut = VolumeState.out_of_sync_at_recovery_missing;
            }
            // Master=Excluded, Recovery=Normal, IrrtState=Failed && IrrtSubState=UpdateMask
            else if (masterState == DiskState.excluded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                // A failed volume with a healthy recovery disk is reported by what happened to the
                // master: out_of_sync_at_master_excluded, _degraded or _missing.
                stateOut = VolumeState.out_of_sync_at_master_excluded;
            }
            // Master=Degraded, Recovery=Normal, IrrtState=Failed && IrrtSubState=UpdateMask
            else if (masterState == DiskState.degraded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                stateOut = VolumeState.out_of_sync_at_master_degraded;
            }
            // Master=Missing, Recovery=Normal, IrrtState=Failed && IrrtSubState=UpdateMask
            else if (masterState == DiskState.missing
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.UpdateMask)
            {
                stateOut = VolumeState.out_of_sync_at_master_missing;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Failed && IrrtSubState=Nothing
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.Nothing)
            {
                // With both disks healthy and the Nothing substate, failed, out_of_sync and verify
                // all become out_of_sync_at_normal here, where manual mode reports
                // NormalManualSync_IrrtOk.
                stateOut = VolumeState.out_of_sync_at_normal;
            }
            // Master=Excluded, Recovery=Normal, IrrtState=Failed && IrrtSubState=VerifyLogs
            else if (masterState == DiskState.excluded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.VerifyLogs)
            {
                stateOut = VolumeState.verify_logs_master_excluded;
            }
            // Master=Degraded, Recovery=Normal, IrrtState=Failed && IrrtSubState=VerifyLogs
            else if (masterState == DiskState.degraded
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.VerifyLogs)
            {
                stateOut = VolumeState.verify_logs_master_degraded;
            }
            // Master=Missing, Recovery=Normal, IrrtState=Failed && IrrtSubState=VerifyLogs
            else if (masterState == DiskState.missing
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.failed
            && irrtSubState == IrrtSubstate.VerifyLogs)
            {
                // A missing master under VerifyLogs gives out_of_sync_at_master_missing, the same
                // result as under UpdateMask.
                stateOut = VolumeState.out_of_sync_at_master_missing;
            }
            // Master=Normal, Recovery=Normal, IrrtState=OutOfSync && IrrtSubState=Nothing
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.out_of_sync
            && irrtSubState == IrrtSubstate.Nothing)
            {
                stateOut = VolumeState.out_of_sync_at_normal;
            }
            // Master=Normal, Recovery=Normal, IrrtState=OutOfSync && IrrtSubState=Verify || IrrtSubState=Rebuild
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.out_of_sync
            && (irrtSubState == IrrtSubstate.Verify || irrtSubState == IrrtSubstate.Rebuild))
            {
                stateOut = VolumeState.rebuild_in_progress;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Verify && IrrtSubState=Nothing
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.verify
            && irrtSubState == IrrtSubstate.Nothing)
            {
                stateOut = VolumeState.out_of_sync_at_normal;
            }
            // Master=Normal, Recovery=Normal, IrrtState=Verify && IrrtSubState=Rebuild || IrrtSubState=Verify
            else if ((masterState == DiskState.normal || masterState == DiskState.bad_block)
            && (recoveryState == DiskState.normal || recoveryState == DiskState.bad_block)
            && stateIn == VolumeState.verify
            && (irrtSubState == IrrtSubstate.Rebuild || irrtSubState == IrrtSubstate.Verify))
            {
                stateOut = VolumeState.rebuild_in_progress;
            }
            else if (!(stateIn == VolumeState.failed || stateIn == VolumeState.degraded))
            {
                // Unmatched states other than failed and degraded, such as verify with an excluded
                // recovery disk, are returned unchanged.
                stateOut = stateIn;
            }

            // Example: master normal, recovery excluded, stateIn degraded, substate Rebuild
            // matches no branch, since Rebuild needs a healthy recovery disk, so unknown is
            // returned.
            return stateOut;
        }
    }
}
