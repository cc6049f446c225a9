// Stand-in for the middleware layer over the RAID driver (a device, not rebuilt here): the state
// store reads the controller's state from an XML file instead of the driver. The file is the path
// in the environment variable IASTOR_STATE, else storage.xml beside the executable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Middleware
{
    public class StateStore
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StorageState));

        public StateStore()
        {
            VerTable = new VersionTable();
            DeviceList = new Dictionary<uint, DeviceTable>();
            RaidTable = new Dictionary<uint, RaidLevelTable>();
        }

        /// <summary>The state file that this stand-in reads in place of the driver.</summary>
        public static string StatePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("IASTOR_STATE") ??
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "storage.xml");
            }
        }

        /// <summary>False until a Load has read the state file; false again when it cannot.</summary>
        public bool IsValid { get; private set; }

        public VersionTable VerTable { get; private set; }

        /// <summary>Every device by its handle.</summary>
        public Dictionary<uint, DeviceTable> DeviceList { get; private set; }

        /// <summary>Every supported RAID level by its RaidLevel number.</summary>
        public Dictionary<uint, RaidLevelTable> RaidTable { get; private set; }

        public void Load()
        {
            try
            {
                StorageState state;
                using (FileStream stream = File.OpenRead(StatePath))
                {
                    state = (StorageState)Serializer.Deserialize(stream);
                }
                VerTable = state.VerTable ?? new VersionTable();
                DeviceList = state.Devices.ToDictionary(device => device.deviceHandle);
                RaidTable = state.RaidLevels.ToDictionary(level => (uint)level.raidLevel);
                IsValid = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException ||
                                      e is InvalidOperationException || e is ArgumentException)
            {
                IsValid = false;
            }
        }
    }

    /// <summary>The root of the state file.</summary>
    public class StorageState
    {
        public VersionTable VerTable;

        [XmlArrayItem("Array", typeof(DeviceArrayTable))]
        [XmlArrayItem("Volume", typeof(DeviceVolumeTable))]
        [XmlArrayItem("Disk", typeof(DeviceDiskTable))]
        [XmlArrayItem("Port", typeof(DevicePortTable))]
        [XmlArrayItem("NVCache", typeof(DeviceNVCacheTable))]
        public List<DeviceTable> Devices = new List<DeviceTable>();

        [XmlArrayItem("RaidLevel")]
        public List<RaidLevelTable> RaidLevels = new List<RaidLevelTable>();
    }
}
