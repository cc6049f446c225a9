/*
 * Checks how the service turns the middleware's tables into its data model. Some tests go end to
 * end, through a Server or a DataTranslator reading a state file. Others run one translator on a
 * hand-built SystemData, link its tables only by ids and check the tables it changes or removes in
 * place. The aliases below select the service's DiskState, DiskUsage, RaidLevelTable and
 * VolumeState, so middleware types of the same names are written with their Middleware prefix.
 * NewServer is shared with the action tests.
 */
using System.Collections.ObjectModel;
using System.Linq;
using IAStorDataMgr;
using IAStorUtil;
using IAStorUtil.Events;
using Middleware;
using Xunit;
using DiskState = IAStorUtil.DiskState;
using DiskUsage = IAStorUtil.DiskUsage;
using RaidLevelTable = IAStorUtil.RaidLevelTable;
using VolumeState = IAStorUtil.VolumeState;

namespace IAStorDataMgrSvc.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// Builds a Server whose event engine factory gives null and whose log takes its message
        /// texts from the data manager's resource manager.
        /// </summary>
        internal static Server NewServer()
        {
            return new Server(new EventEngine(() => null), new FormattedLog(Log.Instance) { ResourceManager = IAStorDataMgr.L10N.IAStorDataMgr.ResourceManager });
        }

        /// <summary>A data model holding the given tables, each in its collection.</summary>
        static SystemData Data(params object[] tables)
        {
            // Each table goes into the collection of its own type and keeps its order among them;
            // tables of other types are ignored.
            return new SystemData("1.0", false, false, false, false,
                new ObservableCollection<ControllerTable>(tables.OfType<ControllerTable>()),
                new ObservableCollection<ArrayTable>(tables.OfType<ArrayTable>()),
                new ObservableCollection<VolumeTable>(tables.OfType<VolumeTable>()),
                new ObservableCollection<DiskTable>(tables.OfType<DiskTable>()),
                new ObservableCollection<PortTable>(tables.OfType<PortTable>()),
                new ObservableCollection<RaidLevelTable>(tables.OfType<RaidLevelTable>()),
                new ObservableCollection<NVCacheTable>(tables.OfType<NVCacheTable>()));
        }

        [Fact]
        public void DataModelIsTranslatedFromTheStateFile()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                Server server = NewServer();
                // DataModel is read from the state file that the using block has just written.
                SystemData data = server.DataModel;

                ControllerTable controller = data.Controllers.Single();
                Assert.Equal("Intel(R) Desktop/Workstation/Server Express Chipset SATA RAID Controller", controller.ControllerName);
                // Versions are expected as four dotted parts, one for each field of the stub's
                // SoftwareVerTable.
                Assert.Equal("10.1.0.1008", controller.OromVersion);
                Assert.Equal("10.1.2.1004", controller.DriverVersion);
                Assert.Equal("10.1.2.1005", controller.MiddlewareVersion);

                Assert.Equal(new uint[] { 301, 302 }, data.Arrays.Select(a => a.Id));
                Assert.Equal(new uint[] { 401, 402 }, data.Volumes.Select(v => v.Id));
                Assert.Equal(6, data.Disks.Count);
                // Volume 402 carries one of the recovery-volume states that
                // RecoveryVolumeStateFollowsItsDisksAndMode traces.
                Assert.Equal(VolumeState.out_of_sync_at_normal, data.Volumes.Single(v => v.Id == 402).State);
                // The sample has a port multiplier: its own port is dropped and the port behind it
                // is named 4:1, as in the multiplier test below.
                Assert.Equal(new[] { "0", "1", "2", "3", "4:1", "5" }, data.Ports.Select(p => p.PortName));

                // Disk 205 stands for an accelerated single-disk Raid0 volume, so it shows no
                // array and carries an acceleration mode.
                DiskTable accelerated = data.Disks.Single(d => d.Id == 205);
                Assert.True(accelerated.IsAccelerated);
                Assert.Equal(0u, accelerated.ArrayId);
                Assert.Equal(1u, accelerated.AccelerationMode);

                RaidLevelTable raid0 = data.RaidLevels.Single(l => l.RaidLevel == RaidType.Raid0);
                // Raid0 is expected to list every disk count from 1 to 6 and to migrate only to
                // Raid5Parity.
                Assert.Equal(new uint[] { 1, 2, 3, 4, 5, 6 }, raid0.DiskCountsSupported);
                Assert.Contains(IAStorCommon.StripSize.Strip_128kB, raid0.StripSizesSupported);
                Assert.Equal(RaidType.Raid5Parity, Assert.Single(raid0.MigrationsSupported));

                // Volume 401's serial number is changed and the sample is written over the file.
                // The same server then shows it as the volume's name, so DataModel follows the
                // file as it is when read, not as it was at the server's first read.
                StorageState edited = StateFile.Sample();
                ((DeviceVolumeTable)edited.Devices.Single(d => d.deviceHandle == 401)).serialNo = "Edited";
                state.Write(edited);
                Assert.Equal("Edited", server.DataModel.Volumes.Single(v => v.Id == 401).VolumeName);
            }
        }

        [Fact]
        public void ControllerNameDiskCountsAndSizesFollowTheMiddlewareTables()
        {
            StorageState sample = new StorageState { VerTable = new VersionTable() };
            // Device id 1 is not a known controller, so the name falls back to Unknown Controller.
            sample.VerTable.hardwareVer.deviceId = 1;
            // A size is split into 32-bit high and low words: high 1 and low 0x10 give 1 * 2^32 +
            // 16 = 0x1_0000_0010 bytes.
            sample.Devices.Add(new DeviceDiskTable { deviceHandle = 1, type = DeviceType.DevTypeDisk, diskSizeHigh = 1, diskSizeLow = 0x10 });
            // A low word with all bits set must add as unsigned: 2 * 2^32 + 0xFFFFFFFF =
            // 0x2_FFFF_FFFF.
            sample.Devices.Add(new DeviceArrayTable { deviceHandle = 2, type = DeviceType.DevTypeArray, minDiskSizeHigh = 2, minDiskSizeLow = 0xFFFFFFFF });
            // Disk counts run from minDisks to maxDisks, filtered by the allowed parity. Raid0,
            // odd only, gives 1, 3 and 5; Raid5, even only, gives 2, 4 and 6.
            sample.RaidLevels.Add(new Middleware.RaidLevelTable { raidLevel = RaidLevel.Raid0, minDisks = 1, maxDisks = 6, oddDiskCount = true });
            sample.RaidLevels.Add(new Middleware.RaidLevelTable { raidLevel = RaidLevel.Raid5, minDisks = 1, maxDisks = 6, evenDiskCount = true });
            // Raid1 allows both parities from 2 to 4, yet it is expected to list no counts at all.
            sample.RaidLevels.Add(new Middleware.RaidLevelTable { raidLevel = RaidLevel.Raid1, minDisks = 2, maxDisks = 4, oddDiskCount = true, evenDiskCount = true });

            // The state file is held only for disposal; DataTranslator reads it directly, without
            // a Server.
            using (new StateFile(sample))
            {
                SystemData data = new DataTranslator().GetSystemData;

                Assert.Equal("Unknown Controller", data.Controllers.Single().ControllerName);
                Assert.Equal(0x1_0000_0010ul, data.Disks.Single().SizeInBytes);
                Assert.Equal(0x2_FFFF_FFFFul, data.Arrays.Single().MinDiskSizeInBytes);
                Assert.Equal(new uint[] { 1, 3, 5 }, data.RaidLevels.Single(l => l.RaidLevel == RaidType.Raid0).DiskCountsSupported);
                Assert.Equal(new uint[] { 2, 4, 6 }, data.RaidLevels.Single(l => l.RaidLevel == RaidType.Raid5Parity).DiskCountsSupported);
                Assert.Empty(data.RaidLevels.Single(l => l.RaidLevel == RaidType.Raid1Mirror).DiskCountsSupported);
            }
        }

        [Fact]
        public void DataModelIsNullWhenTheStateCannotBeLoaded()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                // Without the file, the store's Load fails and marks itself invalid, and DataModel
                // comes back null instead of throwing.
                System.IO.File.Delete(state.Path);
                Assert.Null(NewServer().DataModel);
            }
        }

        /// <summary>
        /// Disk 4 is the master and disk 5 the recovery disk. The sync mode matters: with the
        /// recovery disk excluded on a degraded volume, manual sync gives DegradedDiskExcluded,
        /// while continuous sync gives out_of_sync_at_recovery_excluded. A failed volume with both
        /// disks normal in manual mode gives unknown, and the substate Nothing leaves migration
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData(true, DiskState.Normal, DiskState.excluded, VolumeState.degraded, IrrtSubstate.UpdateMask, VolumeState.DegradedDiskExcluded)]
        [InlineData(false, DiskState.Normal, DiskState.excluded, VolumeState.degraded, IrrtSubstate.UpdateMask, VolumeState.out_of_sync_at_recovery_excluded)]
        [InlineData(false, DiskState.detached, DiskState.Normal, VolumeState.failed, IrrtSubstate.UpdateMask, VolumeState.out_of_sync_at_master_degraded)]
        [InlineData(true, DiskState.Normal, DiskState.Normal, VolumeState.failed, IrrtSubstate.UpdateMask, VolumeState.unknown)]
        [InlineData(false, DiskState.Normal, DiskState.Normal, VolumeState.migration, IrrtSubstate.Nothing, VolumeState.migration)]
        [InlineData(true, DiskState.Normal, DiskState.bad_block, VolumeState.failed, IrrtSubstate.VerifyMerge, VolumeState.OutOfSyncMasterBad)]
        [InlineData(true, DiskState.bad_block, DiskState.Missing, VolumeState.failed, IrrtSubstate.VerifyMerge, VolumeState.unknown)]
        public void RecoveryVolumeStateFollowsItsDisksAndMode(bool manual, DiskState master, DiskState recovery,
                                                              VolumeState stateIn, IrrtSubstate substate, VolumeState expected)
        {
            // Ids alone tie the parts together: RaidLevelId 3 picks the Recovery level, ArrayId 2
            // picks the two disks, and MasterDisk marks the master.
            VolumeTable volume = new VolumeTable { Id = 1, ArrayId = 2, RaidLevelId = 3, IsManualSync = manual, State = stateIn, IrrtDetail = substate };
            SystemData data = Data(volume, new RaidLevelTable { Id = 3, RaidLevel = RaidType.Recovery },
                new DiskTable { Id = 4, ArrayId = 2, MasterDisk = true, State = master },
                new DiskTable { Id = 5, ArrayId = 2, State = recovery });

            IrrtStateTranslator.Translate(data);

            Assert.Equal(expected, volume.State);
        }

        [Fact]
        public void PortsBehindAMultiplierAreNamedPortColonDeviceAndTheMultiplierGoes()
        {
            // A port on a multiplier's ScsiPort is named port:device, as in 4:0 and 4:1; the
            // others are named by ScsiPort alone, as in 0.
            PortTable plain = new PortTable { Id = 1, ScsiPort = 0 };
            PortTable before = new PortTable { Id = 4, ScsiPort = 4, ScsiDevice = 0 };
            PortTable multiplier = new PortTable { Id = 5, ScsiPort = 4, MultiplierAttached = true };
            PortTable behind = new PortTable { Id = 6, ScsiPort = 4, ScsiDevice = 1 };
            SystemData data = Data(plain, before, multiplier, behind);

            PmpTranslator.Translate(data);

            // The multiplier's own port is removed and the rest keep their order; the port behind
            // it records the multiplier's Id 5 as its parent.
            Assert.Equal(new[] { plain, before, behind }, data.Ports);
            Assert.Equal("0", plain.PortName);
            Assert.Equal("4:0", before.PortName);
            Assert.Equal("4:1", behind.PortName);
            Assert.Equal(5u, behind.ParentPortId);
        }

        [Fact]
        public void AcceleratedSingleDiskRaid0BecomesADiskMappedToItsVolume()
        {
            ArrayTable array = new ArrayTable { Id = 3 };
            VolumeTable volume = new VolumeTable { Id = 30, ArrayId = 3, RaidLevelId = 7, IsAccelerated = true };
            DiskTable disk = new DiskTable { Id = 20, ArrayId = 3 };
            // The cache names volume 30 as the one it accelerates, and its mode 2 is copied to the
            // disk.
            NVCacheTable cache = new NVCacheTable { AcceleratedVolHandle = 30, NvcacheMode = 2 };
            SystemData data = Data(array, volume, disk, cache, new RaidLevelTable { Id = 7, RaidLevel = RaidType.Raid0 });

            NvcacheTranslator.Translate(data);

            // The array and volume of the single-disk Raid0 are removed, and the disk takes their
            // place with no array.
            Assert.Empty(data.Arrays);
            Assert.Empty(data.Volumes);
            Assert.Equal(0u, disk.ArrayId);
            Assert.True(disk.IsAccelerated);
            Assert.Equal(DiskUsage.IsRaidVolDisk, disk.Usage);
            Assert.Equal(2u, disk.AccelerationMode);
            Assert.Equal(20u, cache.AcceleratedDiskHandle);
            // The map from disk to volume is read through a static method, so it outlives the data
            // model; a disk that is not in it gives 0. The action tests show the same map sending
            // disk 205's actions to volume 403.
            Assert.Equal(30u, NvcacheTranslator.GetSdr0VolumeId(20));
            Assert.Equal(0u, NvcacheTranslator.GetSdr0VolumeId(21));
        }

        [Fact]
        public void VolumeOfAnUnsupportedRaidLevelIsMarkedIncompatible()
        {
            // Volumes are matched to levels only by RaidLevelId; a level of RaidType.Unknown gives
            // its volume the unsupported-RAID-type state, and the others keep their state.
            VolumeTable unsupported = new VolumeTable { RaidLevelId = 1, State = VolumeState.normal };
            VolumeTable supported = new VolumeTable { RaidLevelId = 2, State = VolumeState.normal };
            SystemData data = Data(unsupported, supported,
                new RaidLevelTable { Id = 1, RaidLevel = RaidType.Unknown },
                new RaidLevelTable { Id = 2, RaidLevel = RaidType.Raid1Mirror });

            IncompatibleVolumeTranslator.Translate(data);

            Assert.Equal(VolumeState.RSTe_UnsupportedRAIDType, unsupported.State);
            Assert.Equal(VolumeState.normal, supported.State);
        }

        [Fact]
        public void NonRedundantVolumesAndDisksOfOfflineArraysAreMarked()
        {
            // The check reads RawVolumeState, the middleware's own state, and moves the translated
            // State from non_redundant to NormalMarkedDegraded.
            VolumeTable nonRedundant = new VolumeTable { RawVolumeState = Middleware.VolumeState.VolStateNonRedundant, State = VolumeState.non_redundant };
            VolumeTable normal = new VolumeTable { RawVolumeState = Middleware.VolumeState.VolStateNormal, State = VolumeState.normal };
            // Member disks are matched to arrays by ArrayId; only disks of an array whose RawState
            // is ArrStateOffline become Offline.
            DiskTable offlineMember = new DiskTable { ArrayId = 1, State = DiskState.Member };
            DiskTable otherMember = new DiskTable { ArrayId = 2, State = DiskState.Member };
            SystemData data = Data(nonRedundant, normal, offlineMember, otherMember,
                new ArrayTable { Id = 1, RawState = ArrayState.ArrStateOffline },
                new ArrayTable { Id = 2, RawState = ArrayState.ArrStateNormal });

            NonRedundantVolumeTranslator.Translate(data);
            OfflineArrayTranslator.Translate(data);

            Assert.Equal(VolumeState.NormalMarkedDegraded, nonRedundant.State);
            Assert.Equal(VolumeState.normal, normal.State);
            Assert.Equal(DiskState.Offline, offlineMember.State);
            Assert.Equal(DiskState.Member, otherMember.State);
        }
    }
}
