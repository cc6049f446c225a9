/*
 * Holds one snapshot: the service version and feature flags, plus seven collections of table rows.
 * The constructor sets every property, and the private setters stop outside code from replacing
 * them. Outside code can still change the rows and collections themselves, which is how
 * NonRedundantVolumeTranslator and OfflineArrayTranslator rewrite states in place. EventEngine
 * hands each snapshot from its data source to subscribers through StorageEventArgs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace IAStorUtil
{
    /// <summary>
    /// The storage data model that the service serves; it reaches the clients by value.
    /// </summary>
    [Serializable]
    public class SystemData
    {
        /// <summary>
        /// Each argument is stored as given, with no null checks or copies. The caller's
        /// collections become this snapshot's, so later changes to them show here, and a null
        /// collection makes the lookups below throw ArgumentNullException.
        /// </summary>
        public SystemData(string serviceVersion, bool emailNotificationSupport, bool locateLedSupport,
                          bool encryptionSupport, bool performanceMode,
                          ObservableCollection<ControllerTable> controllers,
                          ObservableCollection<ArrayTable> arrays,
                          ObservableCollection<VolumeTable> volumes,
                          ObservableCollection<DiskTable> disks,
                          ObservableCollection<PortTable> ports,
                          ObservableCollection<RaidLevelTable> raidLevels,
                          ObservableCollection<NVCacheTable> nvcs)
        {
            ServiceVersion = serviceVersion;
            EmailNotificationSupport = emailNotificationSupport;
            LocateLedSupport = locateLedSupport;
            EncryptionSupport = encryptionSupport;
            PerformanceMode = performanceMode;
            Controllers = controllers;
            Arrays = arrays;
            Volumes = volumes;
            Disks = disks;
            Ports = ports;
            RaidLevels = raidLevels;
            Nvcs = nvcs;
        }

        public string ServiceVersion { get; private set; }
        public bool EmailNotificationSupport { get; private set; }
        public bool LocateLedSupport { get; private set; }
        public bool EncryptionSupport { get; private set; }
        public bool PerformanceMode { get; private set; }

        public ObservableCollection<ControllerTable> Controllers { get; private set; }
        public ObservableCollection<ArrayTable> Arrays { get; private set; }
        public ObservableCollection<VolumeTable> Volumes { get; private set; }
        public ObservableCollection<DiskTable> Disks { get; private set; }
        public ObservableCollection<PortTable> Ports { get; private set; }
        public ObservableCollection<RaidLevelTable> RaidLevels { get; private set; }
        public ObservableCollection<NVCacheTable> Nvcs { get; private set; }

        /// <returns>The RAID level with this id, or null.</returns>
        public RaidLevelTable GetRaidLevelById(uint id)
        {
            // This is a linear scan: if ids repeat, the first match in collection order wins, and
            // an id that is absent gives null.
            return RaidLevels.FirstOrDefault(level => level.Id == id);
        }

        /// <returns>The array with this id, or null.</returns>
        public ArrayTable GetArrayById(uint id)
        {
            // This works the same way as GetRaidLevelById: the first match wins, and an absent id
            // gives null.
            return Arrays.FirstOrDefault(array => array.Id == id);
        }
    }
}
