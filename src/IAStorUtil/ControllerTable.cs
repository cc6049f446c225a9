/*
 * One controller's row in the storage data model: names, version strings, capacity limits and
 * feature flags, held as plain settable properties and marked serializable so it can travel to
 * clients by value inside SystemData.Controllers.
 */
using System;

namespace IAStorUtil
{
    [Serializable]
    public class ControllerTable
    {
        public uint Id { get; set; }
        public string ControllerName { get; set; }
        public string HardwareVersion { get; set; }
        public string OromVersion { get; set; }
        public string DriverVersion { get; set; }
        public string MiddlewareVersion { get; set; }
        /// <summary>
        /// These four limits are plain counts taken as given; nothing here compares them with the
        /// disks or volumes present.
        /// </summary>
        public uint MaxDisksPerArray { get; set; }
        public uint MaxDisksSupported { get; set; }
        public uint MaxVolumesPerArray { get; set; }
        public uint MaxVolumes { get; set; }
        public bool RaidSupport { get; set; }
        public bool LocateLedSupport { get; set; }
        public bool ItmSupport { get; set; }
        public bool NvcacheSupport { get; set; }
        public bool TwoTBVolumeSupport { get; set; }
        public bool TwoTBDiskSupport { get; set; }
        public bool PortMultiplierBootSupport { get; set; }
        public bool DisableEsataSpanningSupport { get; set; }
        public bool LockedDiskUnlockSupport { get; set; }
        public bool Allow2TBMigration { get; set; }
    }
}
