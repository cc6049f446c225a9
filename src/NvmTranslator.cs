using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;

using System.Security.Principal;

using IsdiInterop;
using IAStorCommon;
using IAStorUtil;

namespace IAStorDataMgr
{
    // This static class transfers SDR0 volumes to NVMe RAID recoverable volumes.
    public static class NvmTranslator
    {
        /* Given a disk ID, fetches the converted volume's information block, if any exists. */
        public static VolumeTable GetSdr0VolumeTable(uint diskId)
        {
            lock (Sdr0Mappings)
            {
                // Hashtable's indexer yields null for an absent key, so a disk that was never
                // converted gives a null table rather than an exception.
                return Sdr0Mappings[diskId] as VolumeTable;
            }
        }


        /* Retrieves a volume ID after SDR0 conversion; will return 0 if no converted volume is found. */
        public static uint GetSdr0VolumeId(uint diskId)
        {
            // Zero is the "not converted" result, so zero must never be a real volume ID for
            // callers to tell the cases apart.
            VolumeTable volumeTable = GetSdr0VolumeTable(diskId);
            if (volumeTable != null)
                return volumeTable.Id;
            else
                return 0;
        }


        /* Reads data and changes values to accomodate NVMe RAID support. */
        public static void Translate(SystemData dataIn)
        {
            // Order matters: NVMe links must be set to volume IDs before the SDR0 pass, which
            // redirects links from converted volumes to their hosting disks.
            AddNvmAssociatedDeviceId(dataIn);
            // Run every time: the SDR0 pass rebuilds Sdr0Mappings from scratch, so a volume no
            // longer single-disk RAID 0 drops out of the lookup.
            SingleDiskRaid0Conversion(dataIn);
            RemovePort7(dataIn);
            Remove0ByteSSD(dataIn);
        }              
                
        /* Links an NVMe volume to its associated device. */
        private static void AddNvmAssociatedDeviceId(SystemData dataIn)
        {
            /* Compare volumes' names to NVMe devices'
             * to find which NVMe goes to which volume.
             */
            foreach (NvmTable device in dataIn.Nvms)
            {
                foreach (VolumeTable volume in dataIn.Volumes)
                {
                    // Only the first six characters of the serial numbers are compared, and a null
                    // on either side compares as equal only to another null.
                    if(string.Compare(volume.NvmSerialNumber, 0, device.SerialNo, 0, 6, StringComparison.OrdinalIgnoreCase) == 0
                        /* For missing volumes, do not check the display's volume name. If the hosting physical disk is
                         * still present, and the volume name was changed, volume name on the screen would be inaccurate.
                         */
                        && (device.MissingVolume
                        || string.Compare(volume.VolumeName, device.VolumeName, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        // No break follows, so if several volumes match, the last one in the list
                        // wins.
                        device.AssociatedDeviceId = volume.Id;
                    }
                }
            }
        }
        
        
        /* Converts single-disk RAID 0 volumes to plain disks. */ 
        private static void SingleDiskRaid0Conversion(SystemData dataIn)
        {
            // Collect the new disk-to-volume mappings in a temporary table.
            Hashtable tempSdr0Mappings = new Hashtable();

            // Store volumes to remove from the system list of volumes.
            List<VolumeTable> volumesToRemove = new List<VolumeTable>();

            // Store arrays to remove from the system list of arrays.
            List<ArrayTable> arraysToRemove = new List<ArrayTable>();

            // Find SDR0 volumes to convert.
            foreach (VolumeTable volume in dataIn.Volumes)
            {
                RaidLevelTable volumeRaidLevel = dataIn.GetRaidLevelById(volume.RaidLevelId);
                if (volumeRaidLevel != null)
                {
                    ArrayTable volumeArray = dataIn.GetArrayById(volume.ArrayId);
                    if (volumeArray != null)
                    {
                        // Count this volume's disks.
                        uint arrayDiskCount = 0;
                        DiskTable diskHostingVolume = null;
                        foreach (DiskTable disk in dataIn.Disks)
                        {
                            if (disk.ArrayId == volumeArray.Id)
                            {
                                arrayDiskCount++;
                                diskHostingVolume = disk;
                            }
                        }

                        // Count the number of volumes this array has.
                        uint arrayVolumeCount = 0;
                        foreach (VolumeTable volumeInArray in dataIn.Volumes)
                        {
                            if (volumeInArray.ArrayId == volumeArray.Id)
                                arrayVolumeCount++;
                        }

                        // Only a RAID 0 array holding exactly one disk and one volume qualifies; a
                        // second volume on the same array blocks conversion.
                        if (volumeRaidLevel.RaidLevel == RaidType.RAID0
                            && arrayDiskCount == 1
                            && arrayVolumeCount == 1
                            && diskHostingVolume != null)
                        {
                            // Associate any NVMe disk with volume which is going to be converted to disk.
                            foreach (NvmTable nvmTable in dataIn.Nvms)
                            {
                                if (nvmTable.AssociatedDeviceId == volume.Id)
                                {
                                    // Redirect to the disk ID because the volume is about to be
                                    // removed and its ID would point at nothing.
                                    nvmTable.AssociatedDeviceId = diskHostingVolume.Id;

                                    // In order to display correct volume in the transition dialog,
                                    // show the correct volume name in the dialog.
                                    nvmTable.VolumeName = diskHostingVolume.SerialNo;
                                }
                            }

                            // Convert volume to disk.
                            diskHostingVolume.ArrayId = 0;
                            diskHostingVolume.HasSpaceForMetadata = true;
                            diskHostingVolume.AssociatedNvmState = volume.AssociatedNvmState;                            
                            diskHostingVolume.IsCached = volume.IsCached;
                            diskHostingVolume.NvmSerialNumber = volume.NvmSerialNumber;
                            diskHostingVolume.Usage = DiskUsage.USETYPE_AUTOASSIGN;
                            // Without Braidwood support the disk always shows as uninitialized;
                            // with it, the state changes only for the partially assigned case and
                            // otherwise is left as reported.
                            if (!dataIn.BraidwoodSupport)
                            {
                                diskHostingVolume.State = DiskState.UNINITIALIZED;
                            }
                            else if (volume.State == VolumeState.PARTIALLY_ASSIGNED_IANDM)
                            {
                                diskHostingVolume.State = DiskState.PARTIALLY_ASSIGNED_IANDM;
                            }
                            diskHostingVolume.SystemDisk = volume.SystemVolume;
                            
                            // Add array and volume to list of items to remove.
                            arraysToRemove.Add(volumeArray);
                            // Removal is deferred because dataIn.Volumes is being enumerated;
                            // removing inside the loop would invalidate the enumerator.
                            volumesToRemove.Add(volume);

                            // Add the converted disk id pair to the temporary table.
                            tempSdr0Mappings.Add(diskHostingVolume.Id, volume);
                        }
                    }
                }
            }

            // Remove only converted arrays.
            foreach (ArrayTable array in arraysToRemove)
            {
                dataIn.Arrays.Remove(array);
            }

            // Remove only converted volumes.
            foreach (VolumeTable volume in volumesToRemove)
            {
                dataIn.Volumes.Remove(volume);
            }


            /* Save the mappings from disk IDs to SDR0 volume information blocks. */
            lock (Sdr0Mappings)
            {
                // The static table is replaced only after the lists are updated, and under the
                // same lock the getters take, so readers never see a partly filled table.
                Sdr0Mappings.Clear();

                // Copy the table to the class static table Sdr0Mappings.
                foreach (DictionaryEntry pair in tempSdr0Mappings)
                {
                    // Keys are boxed uint disk IDs, matching the uint lookup in
                    // GetSdr0VolumeTable.
                    Sdr0Mappings.Add(pair.Key, pair.Value);
                }
            }
        }
        
        
        /// <summary>
        /// Hides the port whose ScsiPort is 6 (the seventh, counting from zero) unless a disk is
        /// attached to it.
        /// </summary>
        private static void RemovePort7(SystemData dataIn)
        {
            // Find port 7.
            PortTable port7 = null;
            foreach (PortTable port in dataIn.Ports)
            {
                if (port.ScsiPort == 6)
                {
                    port7 = port;
                    break;
                }
            }

            // Has a disk connected to port 7 -- Power HDD?
            if (port7 != null)
            {
                foreach (DiskTable disk in dataIn.Disks)
                {
                    if (disk.PortId == port7.Id)
                    {
                        // A connected disk keeps the port visible.
                        return;
                    }
                }
            }

            // When no such port exists, port7 is null and Remove is called with null.
            dataIn.Ports.Remove(port7);
        }
        
        
        /* Removes SSDs with 0 MB of storage space. */
        private static void Remove0ByteSSD(SystemData data)
        {
            List<DiskTable> disksToRemove = new List<DiskTable>();

            foreach (DiskTable disk in data.Disks)
            {
                // A zero-capacity disk is dropped only when it also has no port and no array, so
                // array members and port-attached disks stay listed.
                if (0 == disk.TotalMB
                    && 0 == disk.PortId
                    && 0 == disk.ArrayId)
                {
                    disksToRemove.Add(disk);
                }
            }

            foreach(DiskTable diskToRemove in disksToRemove)
            {
                // Collected first and removed afterwards so the enumeration of data.Disks is not
                // modified mid-loop.
                data.Disks.Remove(diskToRemove);
            }
        }


        // Maps disk ID to volume after SDR0 conversion.
        static Hashtable Sdr0Mappings = new Hashtable();
    }
}
