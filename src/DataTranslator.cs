/*
 * Reads storage state from the middleware's state store and converts it into the service's
 * SystemData snapshot. The GetSystemData getter reloads a fresh StateStore until the store is
 * valid and the SATA and RAID state CRCs read the same before and after a load, or gives up and
 * returns null once the store stays invalid past the load timeout. It then calls the static get*
 * helpers, each of which walks the store's device list or RAID table and builds one
 * ObservableCollection of service tables. The assembled SystemData passes through a fixed sequence
 * of translators before it is returned. Small static converters map middleware enums, flag
 * structures and version tables onto service types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using Middleware;
using IAStorUtil;
using IAStorCommon;
using VolumeState = IAStorUtil.VolumeState;
using DiskState = IAStorUtil.DiskState;
using DiskUsage = IAStorUtil.DiskUsage;
using PartitionType = IAStorUtil.PartitionType;
using RaidLevelTable = IAStorUtil.RaidLevelTable;
using StripSize = IAStorCommon.StripSize;

namespace IAStorDataMgr
{
    /// <summary>
    /// The purpose of this class is to interface directly with the Middleware DLL. This class builds the 
    /// SystemData class for the service.
    /// </summary>
    public class DataTranslator
    {
        /// <summary>
        /// Static controller Id that will be used as all service controller Id's. These can be replaced once multiple HBAs
        /// are supported.
        /// </summary>
        private const uint ControllerId = 100000;

        /// <summary>
        /// Offset used to provide unique handle to RaidLevelTable objects. The middleware uses the RaidLevel as the handle
        /// </summary>
        private const uint RaidLevelHandleOffset = 200000;

        /// <summary>
        /// The timeout for data loading - note the isdi layer has its own timeout, which is configurable. 
        /// </summary>
        private const uint MaxDataLoadTimeMs = 8000;

        /// <summary>
        /// Holds the service version
        /// </summary>
        private string serviceVersion;

        /// <summary>
        /// Constructor to DataTranslator
        /// </summary>
        public DataTranslator()
        {
            // Read once at construction, so every SystemData produced by this instance carries the
            // same version string.
            serviceVersion = SystemReportProvider.AssemblyVersion;
        }

        /// <summary>
        /// This translator uses the middleware to build the IAStor SystemData class that the service uses. 
        /// This member will load the data from the middleware and build all the collections as needed.
        /// </summary>
        public SystemData GetSystemData
        {
            // Each read of this property does a full, blocking load from the middleware. It can
            // take up to roughly MaxDataLoadTimeMs plus the duration of one final Load call, and
            // it returns null when the store never became valid in time.
            get
            {
                SystemData systemData = null;

                // A new store is created on every call, so nothing from an earlier snapshot is
                // reused or compared against.
                StateStore stateStore = new StateStore();

                ObservableCollection<ControllerTable> controllers;
                ObservableCollection<ArrayTable>      arrays;
                ObservableCollection<VolumeTable>     volumes;
                ObservableCollection<DiskTable>       disks;
                ObservableCollection<PortTable>       ports;
                ObservableCollection<NVCacheTable>    nvCaches;
                ObservableCollection<RaidLevelTable>  raidLevels;

                // NOTE: we check the state file CRC's in the load loop in case a state file is deleted after the
                // first time the states (Sata and Raid) are loaded. Otherwise, the service thinks the state didnt
                // change (because the stateCRC is the same .. when there are no state files)
                bool stateLoadTimedOut = false;
                // The previous CRCs are only placeholders here. They are overwritten with the
                // current values at the top of every iteration before Load runs.
                uint prevSataStateCrc = 0;
                uint prevRaidStateCrc = 0;
                // These CRCs are read before the first Load. The first pass can therefore already
                // detect a state change that happens while that Load is running.
                uint sataStateCrc = Isdi.getSataStateCrc();
                uint raidStateCrc = Isdi.getRaidStateCrc();
                // Start of the timeout window. It is measured from before the first Load, not from
                // the start of each iteration.
                DateTime loadTimer = DateTime.Now;

                // The loop repeats while either CRC changed across the Load just done or the store
                // is still invalid. Example: if the RAID CRC is 10 before Load and 11 after,
                // another pass is made, and the loop only ends once a pass sees 11 both before and
                // after with a valid store. The timeout is checked only while the store is
                // invalid. A valid store whose CRCs keep changing keeps the loop running.
                do
                {
                    // this avoids CPU bottlenecking in the service
                    Thread.Sleep(0);

                    // Remember the CRCs observed before this Load so they can be compared with the
                    // values read right after it.
                    prevSataStateCrc = sataStateCrc;
                    prevRaidStateCrc = raidStateCrc;

                    // Load/update the device and raid tables (may need to go though Service rebrand)
                    stateStore.Load();

                    // Reading the CRCs after Load means a state file that changes or disappears
                    // during the load makes the values differ, which forces a reload.
                    sataStateCrc = Isdi.getSataStateCrc();
                    raidStateCrc = Isdi.getRaidStateCrc();

                    // Make sure we wait up to timeout-time for a valid store state
                    if (!stateStore.IsValid && (loadTimer.AddMilliseconds(MaxDataLoadTimeMs) < DateTime.Now))
                    {
                        // return null so it will try again later
                        stateLoadTimedOut = true;
                        // Leaving here with stateLoadTimedOut set skips building any data, so the
                        // getter returns null and the caller gets no partially loaded snapshot.
                        break;
                    }

                } while
                (
                    prevSataStateCrc != sataStateCrc || 
                    prevRaidStateCrc != raidStateCrc || 
                    !stateStore.IsValid
                );

                // make sure we actually have valid data so we dont return null constantly 
                if (!stateLoadTimedOut)
                {
                    // now get the rest of the data ready.
                    controllers = getControllers(stateStore);
                    // Each helper scans the same loaded store on its own and shares no state with
                    // the others, so their relative order does not change the collections they
                    // produce.
                    arrays      = getArrays(stateStore);
                    volumes     = getVolumes(stateStore);
                    disks       = getDisks(stateStore);
                    ports       = getPorts(stateStore);
                    nvCaches    = getNvcs(stateStore);
                    // RAID level entries get Ids from convertRaidLevelToHandle, the same mapping
                    // getVolumes uses for VolumeTable.RaidLevelId, so a volume can be matched to
                    // its RAID level entry.
                    raidLevels  = getRaidLevels(stateStore);

                    // Besides the collections, the capability flags come straight from the store's
                    // version table. They are passed in this positional order to the constructor.
                    systemData = new SystemData(serviceVersion, 
                                                stateStore.VerTable.supportEmailNotification, 
                                                stateStore.VerTable.flagLocateLed, 
                                                stateStore.VerTable.capEncryption,
                                                stateStore.VerTable.PerformanceMode,
                                                controllers, arrays, volumes, disks, ports, raidLevels, nvCaches);

                    // add IRRT BRIC settings 
                    IrrtStateTranslator.Translate(systemData);
                    // The remaining translators run one after another on the same SystemData
                    // instance, after the IRRT translation above. Each one starts only after the
                    // previous one returns.
                    PmpTranslator.Translate(systemData);
                    NonRedundantVolumeTranslator.Translate(systemData);
                    NvcacheTranslator.Translate(systemData);
                    IncompatibleVolumeTranslator.Translate(systemData);
                    OfflineArrayTranslator.Translate(systemData);
                }

                // Null only when the load timed out; otherwise a fully built and translated
                // snapshot.
                return systemData;
            }
        }

        /// <summary>
        /// Pulls out the ControllerTable from the StateStore/Middleware. 
        /// </summary>
        /// <param name="stateStore"></param>
        /// <returns></returns>
        static ObservableCollection<ControllerTable> getControllers(StateStore stateStore)
        {
            // Exactly one controller entry is built, entirely from the store's version table. The
            // Id is the same fixed ControllerId that arrays, volumes, disks and RAID levels
            // reference.
            ControllerTable controller = new ControllerTable();
            ObservableCollection<ControllerTable> collection = new ObservableCollection<ControllerTable>();

            // NOTE: we only have one controller (one HBA) so we can use the same hard coded id as everything else
            // will be mapped to. Future versions can get fancier - and add in more controllers
            controller.Id = ControllerId;

            // HardwareVersion is left empty. The hardware version value is used only below, to
            // look up ControllerName.
            controller.HardwareVersion      = "";
            // Each software version is rendered as major.minor.hotfix.build by
            // convertSoftwareVersion.
            controller.OromVersion          = convertSoftwareVersion(stateStore.VerTable.oromVer);
            controller.DriverVersion        = convertSoftwareVersion(stateStore.VerTable.driverVer);
            controller.MiddlewareVersion    = convertSoftwareVersion(stateStore.VerTable.libVer);
            controller.ControllerName       = ControllerInfo.getControllerString(stateStore.VerTable.hardwareVer);
            controller.MaxDisksPerArray     = stateStore.VerTable.disksPerArray;
            controller.MaxDisksSupported    = stateStore.VerTable.totalDisksSupported;
            controller.MaxVolumesPerArray   = stateStore.VerTable.volumesPerArray;
            controller.MaxVolumes           = stateStore.VerTable.volumesPerHba;
            controller.RaidSupport          = stateStore.VerTable.flagRaidEnabled;
            controller.LocateLedSupport     = stateStore.VerTable.flagLocateLed;
            controller.ItmSupport           = stateStore.VerTable.flagTurboMemSupported; 
            controller.NvcacheSupport       = stateStore.VerTable.attribNvcSupported;
            controller.TwoTBVolumeSupport   = stateStore.VerTable.attribTwoTbVol;
            controller.TwoTBDiskSupport     = stateStore.VerTable.attribTwoTbDisk;
            // Unlike the other capabilities, PortMultiplierBootSupport is fixed to false rather
            // than read from the version table.
            controller.PortMultiplierBootSupport    = false;
            controller.DisableEsataSpanningSupport = stateStore.VerTable.capDisableESata;
            controller.LockedDiskUnlockSupport = stateStore.VerTable.capHddPassword;
            controller.Allow2TBMigration = stateStore.VerTable.Allow2TbMigr;

            // The returned collection always holds this single controller.
            collection.Add(controller);

            return collection;
        }

        /// <summary>
        /// Builds one ArrayTable per device list entry that is both a DeviceArrayTable and typed
        /// DevTypeArray. Entries of other classes or types are ignored.
        /// </summary>
        static ObservableCollection<ArrayTable> getArrays(StateStore stateStore)
        {
            ObservableCollection<ArrayTable> observables = new ObservableCollection<ArrayTable>();

            foreach (KeyValuePair<uint, Middleware.DeviceTable> table in stateStore.DeviceList)
            {
                if (table.Value is DeviceArrayTable)
                {
                    DeviceArrayTable deviceArray = (DeviceArrayTable)table.Value;

                    if (deviceArray.type == DeviceType.DevTypeArray)
                    {
                        ArrayTable array = new ArrayTable();

                        // The middleware device handle becomes the array Id. Volumes and disks
                        // refer to it through their ArrayId.
                        array.Id                  = deviceArray.deviceHandle;
                        array.ControllerId        = ControllerId;
                        array.ArrayName           = deviceArray.serialNo;
                        array.RawState            = deviceArray.state;
                        array.TotalSize           = deviceArray.totalMB;
                        array.FreeSize            = deviceArray.freeMB;
                        array.WriteCacheEnabled   = deviceArray.writeCacheOn;
                        array.Encrypted           = deviceArray.encryption;
                        // The minimum disk size arrives as two 32-bit halves. The high half is
                        // stored first, shifted up by 32 bits, then the low half is OR-ed in.
                        // Example: high 1 and low 512 give 4294967296 + 512 = 4294967808 bytes.
                        array.MinDiskSizeInBytes  = deviceArray.minDiskSizeHigh;

                        array.MinDiskSizeInBytes = array.MinDiskSizeInBytes << 32;
                        array.MinDiskSizeInBytes |= deviceArray.minDiskSizeLow;

                        // Normal clears IsBusy, and verify, fix, sync, clone, IRRT sync and
                        // offline states set it. Any other state leaves IsBusy unassigned here, so
                        // it keeps the value a new ArrayTable starts with.
                        switch (deviceArray.state)
                        {
                            case ArrayState.ArrStateNormal:
                                // reset it to not busy
                                array.IsBusy = false;
                                break;
                            case ArrayState.ArrStateVerifying:
                            case ArrayState.ArrStateVerifyingFix:
                            case ArrayState.ArrStateSyncing:
                            case ArrayState.ArrStateCloning:
                            case ArrayState.ArrStateIrrtSyncing:
                            case ArrayState.ArrStateOffline:
                                array.IsBusy = true;
                                break;
                            default:
                                break;
                        }

                        // Arrays are added in the enumeration order of the store's device list.
                        observables.Add(array);
                    }
                }
            }
            return observables;
        }

        /// <summary>
        /// Pulls out the VolumeTables (DevVolumeTable)
        /// </summary>
        /// <param name="stateStore"></param>
        /// <returns></returns>
        static ObservableCollection<VolumeTable> getVolumes(StateStore stateStore)
        {
            // Builds one VolumeTable per entry that is a DeviceVolumeTable typed DevTypeVolume,
            // copying fields and deriving state, cache and busy values through the helper
            // converters.
            ObservableCollection<VolumeTable> observables = new ObservableCollection<VolumeTable>();

            foreach (KeyValuePair<uint, Middleware.DeviceTable> table in stateStore.DeviceList)
            {
                if (table.Value is DeviceVolumeTable && table.Value.type == DeviceType.DevTypeVolume)
                {
                    DeviceVolumeTable volume        = (DeviceVolumeTable)table.Value;
                    VolumeTable       observable    = new VolumeTable();

                    observable.Id               = volume.deviceHandle;
                    observable.ArrayId          = volume.arrayHandle;
                    observable.ControllerId     = ControllerId;
                    // The RAID level is stored as a handle offset by RaidLevelHandleOffset so it
                    // equals the Id of the matching RaidLevelTable from getRaidLevels.
                    observable.RaidLevelId      = convertRaidLevelToHandle(volume.raidLevel);
                    // Both dates are set to a fixed value here and are not read from the volume
                    // table.
                    observable.LastVerifyDate   = new DateTime(2000, 1, 1);
                    observable.LastUpdateDate   = new DateTime(2000, 1, 1);
                    observable.VerifyErrors     = volume.verifyErrors;
                    observable.VerifyBadBlocks  = volume.verifyBadBlocks;
                    // The result is migrProgress/migrRange as a percentage, for example 250/1000
                    // gives 25.0. A zero migrRange (no migration) gives 0.
                    observable.PercentComplete  = volume.migrRange == 0 ? 0.0 : ((double)volume.migrProgress / (double)volume.migrRange) * 100.0;
                    observable.TotalSize        = volume.totalMB;
                    // State is a numeric cast into the service enum, while RawVolumeState keeps
                    // the middleware value unchanged for consumers that need it.
                    observable.State            = getVolumeState(volume);
                    observable.RawVolumeState   = volume.state;
                    observable.StripSize        = volume.stripSize;
                    // Write policy values map onto On, WriteThrough or Off; unknown policies count
                    // as On.
                    observable.CacheState       = getVolumeCacheState(volume);
                    observable.SystemVolume     = volume.systemVolume;
                    // Busy comes from isVolBusy. Degraded, failed, paused and IRRT problem states
                    // count as busy, but migration, rebuild and verify do not.
                    observable.Busy             = isVolBusy(volume);
                    observable.Initialized      = volume.initialized;
                    observable.PhysicalSectorSize = volume.physSectorSize;
                    observable.LogicalSectorSize  = volume.logSectorSize;
                    observable.VolumeName       = volume.serialNo;
                    observable.IrrtDetail       = volume.volumeSubState;
                    // IsManualSync is set only for the CnG_Supported_Only setting. For any other
                    // setting it is left at the VolumeTable's initial value.
                    if (volume.cngSetting == ClonenGoSetting.CnG_Supported_Only)
                        observable.IsManualSync = true;
                    observable.IsNVCache        = volume.isNVCache;
                    observable.IsAccelerated    = volume.isAccelerated;
                    observable.IsExtraSpaceVol  = volume.isExtraSpaceVol;

                    observables.Add(observable);
                }

            }
            return observables;
        }

        /// <summary>
        /// Pulls DiskTables (DevDiskTable)
        /// </summary>
        /// <param name="stateStore"></param>
        /// <returns></returns>
        static ObservableCollection<DiskTable> getDisks(StateStore stateStore)
        {
            // Builds one DiskTable per DeviceDiskTable entry. Unlike the other helpers, this
            // filter does not also check the entry's DeviceType.
            ObservableCollection<DiskTable> observables = new ObservableCollection<DiskTable>();

            foreach (KeyValuePair<uint, Middleware.DeviceTable> table in stateStore.DeviceList)
            {
                if (table.Value is DeviceDiskTable)
                {
                    DeviceDiskTable disk     = (DeviceDiskTable)table.Value;
                    DiskTable       observable = new DiskTable();

                    observable.Id                  = disk.deviceHandle;
                    observable.ArrayId             = disk.arrayHandle;
                    observable.PortId              = disk.portHandle;
                    observable.ControllerId        = ControllerId;
                    observable.SerialNo            = disk.serialNo;
                    observable.AltSerialNo         = disk.altSerialNo;
                    observable.DiskModel           = disk.model;
                    observable.FirmwareVersion     = disk.firmware;
                    // State and Usage are mapped name by name into service enums with fallbacks,
                    // while RawState and RawUsage keep the middleware values.
                    observable.State               = getDiskState(disk);
                    observable.Usage               = getDiskUsage(disk);
                    observable.RawState            = disk.state;
                    observable.RawUsage            = disk.usage;
                    observable.TotalMB             = disk.totalMB;
                    observable.WriteCacheEnabled   = disk.writeCacheOn;
                    observable.AtapiDevice         = disk.atapiDevice;
                    observable.SystemDisk          = disk.systemDisk;
                    observable.NcqSupport          = disk.ncqSupport;
                    observable.MasterDisk          = disk.masterDisk;

                    // DiskIndex is set to 1 only for the master disk. Other disks leave it at the
                    // DiskTable's initial value.
                    if (disk.masterDisk)
                        observable.DiskIndex = 1;

                    observable.CurrentSpeed        = disk.currentSpeed;
                    observable.NcqDepth            = disk.ncqDepth;
                    observable.PhysSectorSize      = disk.physSectorSize;
                    observable.LogSectorSize       = disk.logSectorSize;
                    observable.EncryptState        = disk.encryptionState;
                    observable.EncryptStateChanging= disk.encryptionMigrating;
                    observable.PasswordLimitReached  = disk.passwordLimitReached;
                    observable.IsSsd               = disk.isSsd;
                    observable.DiskPartitionType   = getPartitionType(disk);
                    observable.HasPartition        = disk.hasPartition;
                    observable.HasSpaceForMetadata = disk.spaceForMetadata;
                    observable.LockSecuritySettings= disk.security;

                    // The disk size is assembled from high and low 32-bit halves the same way as
                    // the array minimum size: high shifted left 32, then OR-ed with low.
                    observable.SizeInBytes = disk.diskSizeHigh;
                    observable.SizeInBytes = observable.SizeInBytes << 32;
                    observable.SizeInBytes |= disk.diskSizeLow;

                    observable.UsedPartitionSpaceInMB = disk.usedPartitionSpaceInMB;

                    observables.Add(observable);
                }
            }

            return observables;
        }

        /// <summary>
        /// Pulls the PortTables from middleware (DevPortTables)
        /// </summary>
        /// <param name="stateStore"></param>
        /// <returns></returns>
        static ObservableCollection<PortTable> getPorts(StateStore stateStore)
        {
            // Builds one PortTable per entry that is a DevicePortTable typed DevTypePort. The
            // port's serial number field supplies the name.
            ObservableCollection<PortTable> observables = new ObservableCollection<PortTable>();

            foreach (KeyValuePair<uint, Middleware.DeviceTable> table in stateStore.DeviceList)
            {
                if (table.Value is DevicePortTable && table.Value.type == DeviceType.DevTypePort)
                {
                    DevicePortTable port        = (DevicePortTable)table.Value;
                    PortTable       observable = new PortTable();

                    observable.Id                = port.deviceHandle;
                    // ControllerId is assigned again below from the SCSI address, and that later
                    // value is the one the port keeps.
                    observable.ControllerId       = ControllerId;
                    observable.PortName           = port.serialNo;
                    // The middleware reports whether a port is external, so internal is its
                    // negation.
                    observable.IsInternal         = !(port.external);
                    observable.HotPlugCapable     = port.hotPlugCap;
                    observable.Interlock          = port.interlock;
                    observable.ColdPresenceDetect = port.coldPresDet;
                    observable.Populated          = port.populated;
                    observable.ControllerId       = (uint)port.scsiId.controller;
                    observable.MultiplierAttached = port.multiplier;
                    // ParentPortId is always 0 for every port built here.
                    observable.ParentPortId       = 0; // not used
                    observable.ScsiPort           = port.scsiId.port;
                    observable.ScsiDevice         = port.scsiId.device;
                    observable.ScsiLun            = port.scsiId.lun;
                    observable.ScsiController     = port.scsiId.controller;

                    observables.Add(observable);
                }
            }
            return observables;
        }

        /// <summary>
        /// Pulls NVcaches (NVCacheTable)
        /// </summary>
        /// <param name="stateStore"></param>
        /// <returns></returns>
        static ObservableCollection<NVCacheTable> getNvcs(StateStore stateStore)
        {
            // Builds one NVCacheTable per entry that is a DeviceNVCacheTable typed DevTypeNVCache.
            // No Id or ControllerId is assigned to these entries here.
            ObservableCollection<NVCacheTable> observables = new ObservableCollection<NVCacheTable>();

            foreach (KeyValuePair<uint, Middleware.DeviceTable> table in stateStore.DeviceList)
            {
                if (table.Value is DeviceNVCacheTable && table.Value.type == DeviceType.DevTypeNVCache)
                {
                    DeviceNVCacheTable deviceNvc    = (DeviceNVCacheTable)table.Value;
                    NVCacheTable       observable = new NVCacheTable();

                    observable.SerialNo               = deviceNvc.serialNo;
                    observable.AcceleratedVolHandle   = deviceNvc.accelVolHandle;
                    observable.VolUsedAsCache         = deviceNvc.volUsedAsCache;
                    observable.CacheSize              = deviceNvc.cacheSize;
                    observable.NvcacheMode            = deviceNvc.nvcMode;
                    observable.CacheHealth            = deviceNvc.cacheHealth;

                    // Progress of a mode change is the share of dirty frames flushed since the
                    // transition began. Example: 400 dirty frames at the start and 100 remaining
                    // gives (400 - 100) / 400 * 100 = 75.0. The guard avoids dividing by zero.
                    if (deviceNvc.numDirtyFramesAtStartOfTransition > 0)
                    {
                        observable.ModeChangePercentComplete = ((double)deviceNvc.numDirtyFramesAtStartOfTransition - (double)deviceNvc.numDirtyFrames) / 
                                                               deviceNvc.numDirtyFramesAtStartOfTransition * 100.0;
                    }
                    else
                    {
                        // With no dirty frames recorded at the start of a transition, the change
                        // is reported as fully complete.
                        observable.ModeChangePercentComplete = 100.0;

                    }

                    observables.Add(observable);
                }
            }
            return observables;
        }

        /// <summary>
        /// Builds one RaidLevelTable per entry in the store's RAID table. The dictionary key is the
        /// middleware RAID level number, and it drives both the handle Id and the RaidType.
        /// </summary>
        static ObservableCollection<RaidLevelTable> getRaidLevels(StateStore stateStore)
        {
            ObservableCollection<RaidLevelTable> observables = new ObservableCollection<RaidLevelTable>();

            foreach (KeyValuePair<uint, Middleware.RaidLevelTable> table in stateStore.RaidTable)
            {
                Middleware.RaidLevelTable    raidTable    = table.Value;
                RaidLevelTable               observable = new RaidLevelTable();

                // The key is cast to RaidLevel and offset, giving the same handle that volumes
                // store in RaidLevelId.
                observable.Id                   = convertRaidLevelToHandle((RaidLevel)table.Key);
                observable.ControllerId         = ControllerId;
                observable.DefaultStripSize     = (StripSize)raidTable.defaultStripSize;
                observable.RaidLevel            = getRaidType(table.Key);

                // migrSupport and migrDiskAdd are flag sets. Each set flag adds one RaidType, so
                // an all-false set leaves the list empty.
                foreach (RaidType support in convertRaidLevelSupport(raidTable.migrSupport))
                {
                    observable.MigrationsSupported.Add(support);
                }

                foreach (RaidType support in convertRaidLevelSupport(raidTable.migrDiskAdd))
                {
                    observable.MigrationsDiskAdd.Add(support);
                }

                // Disk counts expand the min..max range, honouring odd-only or even-only
                // restrictions.
                foreach (uint count  in getDiskCountSupportList(raidTable))
                {
                    observable.DiskCountsSupported.Add(count);
                }

                // Strip sizes are added in ascending size order, following the checks in
                // getStripSizesSupported.
                foreach (StripSize stripSize in getStripSizesSupported(raidTable))
                {
                    observable.StripSizesSupported.Add(stripSize);
                }

                observable.DefaultSsdStripSize = (StripSize)raidTable.defaultSsdStripSize;

                observables.Add(observable);
            }

            return observables;
        }

        /// <summary>
        /// Human-readable string representing the software version of this controller.
        /// </summary>
        static string convertSoftwareVersion(Middleware.SoftwareVerTable verTable)
        {
            // Invariant culture keeps the dotted version format independent of the machine's
            // locale. Example: major 10, minor 1, hotfix 2, build 1004 gives "10.1.2.1004".
            string convertedString = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}",
                                                                                    verTable.majorVersion,
                                                                                    verTable.minorVersion,
                                                                                    verTable.hotfixNumber,
                                                                                    verTable.buildNumber);                                                                    
            return convertedString;
        }

        /// <summary>
        /// RaidLevel's from the middleware do not have a unique handle, so we use the enum as the handle. All directly mapped
        /// handles must NOT overlap.  Any handle over 200000 is reserved for RaidLevelTables.
        /// </summary>
        static uint convertRaidLevelToHandle(RaidLevel raidLevel)
        {
            // Example: a RAID level whose numeric value is 5 gets the handle 200005.
            return RaidLevelHandleOffset + (uint)raidLevel;
        }

        /// <summary>
        /// converting VolumeState enums      
        /// </summary>
        static VolumeState getVolumeState(DeviceVolumeTable volTable)
        {
            // This is a direct cast by number, so the two VolumeState enums must keep the same
            // numeric values. An unknown value passes through without any check.
            return (VolumeState)volTable.state;
        }

        /// <summary>
        /// Maps the middleware write policy onto the service cache state. Write-back on, unknown
        /// and unrecognised policies all become On. Write-through on becomes WriteThrough, and both
        /// "off" policies become Off.
        /// </summary>
        static VolumeCacheState getVolumeCacheState(DeviceVolumeTable volTable)
        {
            VolumeCacheState state;

            switch(volTable.cacheWritePolicy)
            {
                case VolumeCacheWritePolicy.UnknownWritePolicy:
                    state = VolumeCacheState.On;
                    break;
                case VolumeCacheWritePolicy.WriteBackCacheOn:
                    state = VolumeCacheState.On;
                    break;
                case VolumeCacheWritePolicy.WriteThroughCacheOn:
                    state = VolumeCacheState.WriteThrough;
                    break;
                case VolumeCacheWritePolicy.WriteBackCacheOff:
                case VolumeCacheWritePolicy.WriteThroughCacheOff:
                    state = VolumeCacheState.Off;
                    break;
                default:
                    state = VolumeCacheState.On;
                    break;
            }
            return state;
        }

        /// <summary>
        /// Busy is true for partially unsupported, degraded, failed, migration-paused, IRRT stale
        /// memory, IRRT inconsistency, recovery-denied and IRRT offline states. Normal, migrating,
        /// rebuilding, verifying, uninitialized, partially optimized, non-redundant, checkpoint and
        /// any unlisted state give false.
        /// </summary>
        static bool isVolBusy(DeviceVolumeTable volTable)
        {
            bool isBusy;
            
            switch (volTable.state)
            {
                case Middleware.VolumeState.VolStateMigration:
                case Middleware.VolumeState.VolStateRebuild:
                case Middleware.VolumeState.VolStateVerify:
                case Middleware.VolumeState.VolStateVerifyWithFix:
                case Middleware.VolumeState.VolStateNormal:
                case Middleware.VolumeState.VolStateUninitialized:
                case Middleware.VolumeState.VolStatePartiallyOptimized:
                case Middleware.VolumeState.VolStateNonRedundant:
                case Middleware.VolumeState.VolStateCheckpoint:
                default:
                    isBusy = false;
                    break;
                case Middleware.VolumeState.VolStatePartNotSupported:
                case Middleware.VolumeState.VolStateDegraded:
                case Middleware.VolumeState.VolStateFailed:
                    isBusy = true;
                    break;
                case Middleware.VolumeState.VolStateMigrationPaused:
                case Middleware.VolumeState.VolStateIrrtStaleMem:
                case Middleware.VolumeState.VolStateIrrtInconsistency:
                case Middleware.VolumeState.VolStateRecoveryDenied:
                case Middleware.VolumeState.VolStateIrrtOffline:
                    isBusy = true;
                    break;
            }
            return isBusy;
        }

        /// <summary>
        /// Translates each middleware disk state to the service enum member of the same name. Any
        /// state not listed falls back to Normal rather than failing.
        /// </summary>
        static DiskState getDiskState(DeviceDiskTable table)
        {
            DiskState state = DiskState.Normal;

            switch (table.state)
            {
                case Middleware.DiskState.Normal:
                    state = DiskState.Normal;
                    break;
                case Middleware.DiskState.Missing:
                    state = DiskState.Missing;
                    break;
                case Middleware.DiskState.Offline:
                    state = DiskState.Offline;
                    break;
                case Middleware.DiskState.FailedMediaError:
                    state = DiskState.FailedMediaError;
                    break;
                case Middleware.DiskState.Unsupported:
                    state = DiskState.Unsupported;
                    break;
                case Middleware.DiskState.NonRaid:
                    state = DiskState.NonRaid;
                    break;
                case Middleware.DiskState.Member:
                    state = DiskState.Member;
                    break;
                case Middleware.DiskState.FailedHotswap:
                    state = DiskState.FailedHotswap;
                    break;
                case Middleware.DiskState.ForeignDisk:
                    state = DiskState.ForeignDisk;
                    break;
                case Middleware.DiskState.MemberOfMultiple:
                    state = DiskState.MemberOfMultiple;
                    break;
                default:
                    state = DiskState.Normal;
                    break;
            }
            return state;
        }

        /// <summary>
        /// Translates each middleware disk usage to the same-named service value. Unlisted usages
        /// fall back to NoUsage.
        /// </summary>
        static DiskUsage getDiskUsage(DeviceDiskTable table)
        {
            DiskUsage usage = DiskUsage.NoUsage;

            switch (table.usage)
            {
                case Middleware.DiskUsage.NoUsage:
                    usage = DiskUsage.NoUsage;
                    break;
                case Middleware.DiskUsage.Standby:
                    usage = DiskUsage.Standby;
                    break;
                case Middleware.DiskUsage.Available:
                    usage = DiskUsage.Available;
                    break;
                case Middleware.DiskUsage.Foreign:
                    usage = DiskUsage.Foreign;
                    break;
                case Middleware.DiskUsage.Failed:
                    usage = DiskUsage.Failed;
                    break;
                case Middleware.DiskUsage.MissingUsage:
                    usage = DiskUsage.MissingUsage;
                    break;
                case Middleware.DiskUsage.Dup:
                    usage = DiskUsage.Dup;
                    break;
                case Middleware.DiskUsage.ReplacedUsage:
                    usage = DiskUsage.ReplacedUsage;
                    break;
                default:
                    usage = DiskUsage.NoUsage;
                    break;
            }
            return usage;
        }

        /// <summary>
        /// Only GPT and MBR are recognised. Every other partition type, including an unknown value,
        /// becomes None.
        /// </summary>
        static PartitionType getPartitionType(DeviceDiskTable table)
        {
            PartitionType pType = PartitionType.None;

            switch (table.partitionType)
            {
                case Middleware.PartitionType.GPT:
                    pType = PartitionType.GPT;
                    break;
                case Middleware.PartitionType.MBR:
                    pType = PartitionType.MBR;
                    break;
                default:
                    pType = PartitionType.None;
                    break;
            }

            return pType;
        }

        /// <summary>
        /// The middleware RAID level number is cast straight to RaidType, so the two enumerations
        /// must keep matching numeric values.
        /// </summary>
        static RaidType getRaidType(uint raidLevel)
        {
            // This is a direct numeric cast.
            return (RaidType)raidLevel;
        }

        /// <summary>
        /// Checks the flags in a fixed order from RAID 0 through SDR0 and adds one RaidType per set
        /// flag. The result is empty when no flag is set.
        /// </summary>
        static System.Collections.ObjectModel.Collection<RaidType> convertRaidLevelSupport(Middleware.RaidLevelSupport support)
        {
            System.Collections.ObjectModel.Collection<RaidType> collection = new System.Collections.ObjectModel.Collection<RaidType>();

            if (support.Raid_0)
                collection.Add(RaidType.Raid0Stripe);

            if (support.Raid_1)
                collection.Add(RaidType.Raid1Mirror);

            if (support.Raid_10)
                collection.Add(RaidType.Raid10Mirrored);

            if (support.Raid_1E)
                collection.Add(RaidType.Raid1EMirroredSpan);

            if (support.Raid_5)
                collection.Add(RaidType.Raid5Parity);

            if (support.Raid_CnG)
                collection.Add(RaidType.RaidCloneSpan);

            if (support.Raid_SDR0)
                collection.Add(RaidType.RaidRSTeNoVolume);

            return collection;
        }
  
        /// <summary>
        /// Walks every count from minDisks to maxDisks inclusive and drops counts that break the
        /// odd-only or even-only rule. Example: min 2, max 6 with evenDiskCount gives 2, 4, 6. With
        /// oddDiskCount it gives 3, 5. If both flags are set, or minDisks exceeds maxDisks, the
        /// list is empty.
        /// </summary>
        static System.Collections.ObjectModel.Collection<uint> getDiskCountSupportList(Middleware.RaidLevelTable table)
        {
            System.Collections.ObjectModel.Collection<uint> collection = new System.Collections.ObjectModel.Collection<uint>();

            for (uint i = table.minDisks; i <= table.maxDisks; i++)
            {
                bool addDisk = true;

                if (table.oddDiskCount && ((i % 2) == 0))
                    addDisk = false;

                if (table.evenDiskCount && ((i % 2) == 1))
                    addDisk = false;

                if (addDisk)
                    collection.Add(i);
            }
            return collection;
        }

        /// <summary>
        /// Checks each strip size flag from 2 kB up to 64 MB and adds the matching StripSize, so
        /// the list comes out in ascending order. It is empty when no flag is set.
        /// </summary>
        static System.Collections.ObjectModel.Collection<StripSize> getStripSizesSupported(Middleware.RaidLevelTable table)
        {
            System.Collections.ObjectModel.Collection<StripSize> collection = new System.Collections.ObjectModel.Collection<StripSize>();

            if (table.stripSizeSupport.StripSize2kB)
                collection.Add(StripSize.Strip_2kB);

            if (table.stripSizeSupport.StripSize4kB)
                collection.Add(StripSize.Strip_4kB);

            if (table.stripSizeSupport.StripSize8kB)
                collection.Add(StripSize.Strip_8kB);

            if (table.stripSizeSupport.StripSize16kB)
                collection.Add(StripSize.Strip_16kB);

            if (table.stripSizeSupport.StripSize32kB)
                collection.Add(StripSize.Strip_32kB);

            if (table.stripSizeSupport.StripSize64kB)
                collection.Add(StripSize.Strip_64kB);

            if (table.stripSizeSupport.StripSize128kB)
                collection.Add(StripSize.Strip_128kB);

            if (table.stripSizeSupport.StripSize256kB)
                collection.Add(StripSize.Strip_256kB);

            if (table.stripSizeSupport.StripSize512kB)
                collection.Add(StripSize.Strip_512kB);

            if (table.stripSizeSupport.StripSize1MB)
                collection.Add(StripSize.Strip_1MB);

            if (table.stripSizeSupport.StripSize2MB)
                collection.Add(StripSize.Strip_2MB);

            if (table.stripSizeSupport.StripSize4MB)
                collection.Add(StripSize.Strip_4MB);

            if (table.stripSizeSupport.StripSize8MB)
                collection.Add(StripSize.Strip_8MB);

            if (table.stripSizeSupport.StripSize16MB)
                collection.Add(StripSize.Strip_16MB);

            if (table.stripSizeSupport.StripSize32MB)
                collection.Add(StripSize.Strip_32MB);

            if (table.stripSizeSupport.StripSize64MB)
                collection.Add(StripSize.Strip_64MB);

            return collection;
        }
    }
}
