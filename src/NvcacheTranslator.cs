using System.Collections;
using System.Collections.Generic;
using IAStorUtil;

namespace IAStorDataMgr
{
    /// <summary>
    /// Reshapes middleware data so that accelerated single-disk RAID0 volumes appear as disks, and
    /// keeps the disk-to-volume map that action code uses to turn disk requests back into volume
    /// requests.
    /// </summary>
    public static class NvcacheTranslator
    {
        // The purpose of this dictionary is to keep track of the disks that we treat as RAID0 volumes throughout the system.
        // We have lost the relationship between diskId=>volumeId during the middleware process.
        // Key, Value => diskId, volId
        private static Hashtable Sdr0Mappings = new Hashtable();

        /****************************************************************
         * 
         * Method Name : Translate
         * 
         * Description : This method converts certain aspects of the data
         *               object to support the new functionality with obtaining
         *               NVCache data from the middleware. It may not even be 
         *               necessary to convert data in certain circumstances.
         *               
         * Parameters : dataIn - the data object to convert
         * 
         *****************************************************************/
        public static void Translate(SystemData dataIn)
        {
            // Order matters. SetAccelerationMode must run after SingleDiskRaid0Conversion has
            // moved the cache links from the removed volumes onto disks, or the converted disks
            // get no mode.
            AddExtraSpaceVol(dataIn);
            SingleDiskRaid0Conversion(dataIn);
            Remove0ByteNvcDisk(dataIn);
            SetAccelerationMode(dataIn);
        }


        /// <summary>
        /// Get the VolumeTable representation of an NVCache disk.
        /// </summary>
        /// <param name="diskId">DiskId of an NVCache disk</param>
        /// <returns>Volume table representing the disk</returns>
        public static VolumeTable GetSdr0VolumeTable(uint diskId)
        {
            VolumeTable vol = null;
            // The map is replaced by SingleDiskRaid0Conversion on every translation, so each read
            // takes the same lock.
            lock (Sdr0Mappings)
            {
                vol = Sdr0Mappings[diskId] as VolumeTable;
            }
            return vol;
        }

        public static uint GetSdr0VolumeId(uint diskId)
        {
            uint volId;
            VolumeTable vt = GetSdr0VolumeTable(diskId);
            if (vt != null)
            {
                volId = vt.Id;
            }
            else
            {
                // Zero means the disk has no mapping, and callers treat it that way, so a real
                // volume id of 0 could not be told apart from "not mapped".
                volId = 0;
            }
            return volId;
        }


        // This method will check for the Extra Space Volume, which is a RAID0
        // volume that shares its array with an NVCache volume.
        public static void AddExtraSpaceVol(SystemData dataIn)
        {
            RaidLevelTable rlevel;
            foreach (VolumeTable vol in dataIn.Volumes)
            {
                rlevel = dataIn.GetRaidLevelById(vol.RaidLevelId);
                // Only plain RAID0 volumes qualify. One that is itself a cache volume or
                // accelerated is not an extra-space volume.
                if (rlevel != null && rlevel.RaidLevel == RaidType.Raid0 && !vol.IsNVCache && !vol.IsAccelerated)
                {
                    foreach (VolumeTable vol2 in dataIn.Volumes)
                    {
                        if (vol2.Id != vol.Id && vol2.ArrayId == vol.ArrayId && vol2.IsNVCache)
                        {
                            vol.IsExtraSpaceVol = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts an accelerated volume to a disk only when its array holds exactly one disk and
        /// one volume and is RAID0. For example, one disk with one accelerated RAID0 volume on it
        /// is shown as an accelerated disk, and its array and volume are hidden.
        /// </summary>
        private static void SingleDiskRaid0Conversion(SystemData dataIn)
        {
            Hashtable sdr0MappingsTemp = new Hashtable();
            List<VolumeTable> volsToRemove = new List<VolumeTable>();
            List<ArrayTable> arrsToRemove = new List<ArrayTable>();

            foreach (VolumeTable vol in dataIn.Volumes)
            {
                // Loop through volumes - if accelerated, is single hard disk volume...
                if (vol.IsAccelerated)
                {
                    RaidLevelTable rlevel = dataIn.GetRaidLevelById(vol.RaidLevelId);
                    if (rlevel != null)
                    {
                        ArrayTable arr = dataIn.GetArrayById(vol.ArrayId);
                        if (arr != null)
                        {
                            uint disksInArray = 0;
                            DiskTable potentialDisk = null;
                            foreach (DiskTable disk in dataIn.Disks)
                            {
                                if (disk.ArrayId == arr.Id)
                                {
                                    disksInArray++;
                                    potentialDisk = disk;
                                }
                            }
                            uint volsInArray = 0;
                            foreach (VolumeTable vt in dataIn.Volumes)
                            {
                                if (vt.ArrayId == arr.Id)
                                {
                                    volsInArray++;
                                }
                            }
                            // potentialDisk is the last disk counted; with disksInArray equal to 1
                            // it is the only one.
                            if (rlevel.RaidLevel == RaidType.Raid0 && disksInArray == 1 && volsInArray == 1 && potentialDisk != null)
                            {
                                // This is a single disk raid0 nvcache volume, so we will deal with it as a disk...

                                // Fix any NVC Tables so they do not point to this volume...
                                foreach (NVCacheTable nvc in dataIn.Nvcs)
                                {
                                    if (nvc.AcceleratedVolHandle == vol.Id)
                                    {
                                        nvc.AcceleratedVolHandle = 0;
                                        nvc.AcceleratedDiskHandle = potentialDisk.Id;
                                    }
                                }

                                // Fix the disk so it shows up the way a disk would...
                                potentialDisk.ArrayId = 0;
                                // Array 0 detaches the disk from the array that is about to be
                                // removed.
                                potentialDisk.HasSpaceForMetadata = true;
                                potentialDisk.IsAccelerated = vol.IsAccelerated;
                                potentialDisk.Usage = DiskUsage.IsRaidVolDisk;
                                if (vol.State == VolumeState.Partial)
                                {
                                    // Mirror the logic from the disk side of spans
                                    potentialDisk.State = DiskState.Offline;
                                }
                                else if (vol.State == VolumeState.NormalMarkedDegraded && potentialDisk.State == DiskState.Offline)
                                {
                                    potentialDisk.State = DiskState.MarkedNonSync;
                                }
                                potentialDisk.SystemDisk = vol.SystemVolume;

                                // Flag the array and volume for removal from the system...
                                arrsToRemove.Add(arr);
                                volsToRemove.Add(vol);
                                // Throws on a duplicate disk id; each disk belongs to one array,
                                // so this is not expected once the single-disk check has passed.
                                sdr0MappingsTemp.Add(potentialDisk.Id, vol);
                            }
                        }
                    }
                }
            }

            // Time to remove data that we flagged...
            foreach (ArrayTable arr in arrsToRemove)
            {
                // Removal is deferred until after the loops, because changing a collection while
                // iterating over it would throw.
                dataIn.Arrays.Remove(arr);
            }
            foreach (VolumeTable vol in volsToRemove)
            {
                dataIn.Volumes.Remove(vol);
            }

            // Populate the mappings
            lock (Sdr0Mappings)
            {
                // The map is built in a temporary table and swapped in under the lock, so readers
                // never see it half-filled. Volumes that disappear between scans drop out of the
                // map.
                Sdr0Mappings.Clear();
                foreach (DictionaryEntry entry in sdr0MappingsTemp)
                {
                    Sdr0Mappings.Add(entry.Key, entry.Value);
                }
            }
        }

        private static void Remove0ByteNvcDisk(SystemData data)
        {
            List<DiskTable> disksToRemove = new List<DiskTable>();
            // Remove offline disk in 0-byte size
            foreach (DiskTable disk in data.Disks)
            {
                // Disks in the OfflineNoSpace state are dropped from the data entirely, not just
                // hidden.
                if (disk.State == DiskState.OfflineNoSpace)
                {
                    disksToRemove.Add(disk);
                }
            }
            foreach (DiskTable d in disksToRemove)
            {
                data.Disks.Remove(d);
            }
        }

        private static void SetAccelerationMode(SystemData dataIn)
        {
            foreach (VolumeTable v in dataIn.Volumes)
            {
                if (v.IsAccelerated)
                {
                    foreach (NVCacheTable n in dataIn.Nvcs)
                    {
                        if (n.AcceleratedVolHandle == v.Id)
                        {
                            v.AccelerationMode = n.NvcacheMode;
                            v.AccelModeChangePercentDone = n.ModeChangePercentComplete;
                            // A volume takes its mode from the first cache entry pointing at it. A
                            // disk has no break, so the last matching entry wins.
                            break;
                        }
                    }
                }
            }
            foreach (DiskTable d in dataIn.Disks)
            {
                if (d.IsAccelerated)
                {
                    foreach (NVCacheTable n in dataIn.Nvcs)
                    {
                        if (n.AcceleratedDiskHandle == d.Id)
                        {
                            d.AccelerationMode = n.NvcacheMode;
                            d.AccelModeChangePercentDone = n.ModeChangePercentComplete;
                        }
                    }
                }
            }
        }
    }
}
