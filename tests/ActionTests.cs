/*
 * Checks that storage actions reach the middleware with the right action type, handles and
 * parameters. It does this by comparing the journal lines that the middleware's Isdi appends: the
 * action type, each parameter field as name=value, then the error. Actions go either through a
 * Server's ApplyAction or straight to StorageActions.SingletonInstance. Each test except the last
 * writes the sample state file first, and the exact journal comparisons require that file to start
 * with an empty journal. The failure tests show that an unknown handle comes back as InvalidHandle
 * on the action and is logged. They also show that an action type with no mapping gets false, even
 * when many are sent from several threads at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IAStorCommon;
using IAStorDataMgr;
using IAStorUtil.StorageAction;
using Middleware;
using Xunit;

namespace IAStorDataMgrSvc.Tests
{
    public class ActionTests
    {
        /// <summary>
        /// An action type with no mapping to the middleware; the test that uses it expects a
        /// refusal before any journal line is written.
        /// </summary>
        [Serializable]
        class UnknownAction : BaseAction
        {
        }

        /// <summary>
        /// Each closed Probe&lt;T&gt; is a distinct action type the service has not handled before,
        /// which the threading test needs in large numbers.
        /// </summary>
        [Serializable]
        class Probe<T> : BaseAction
        {
        }

        /// <summary>
        /// ApplyAction takes its action by ref, and a ref argument must be a variable of exactly
        /// BaseAction type, so the parameter itself serves as that variable.
        /// </summary>
        static bool Apply(Server server, BaseAction action)
        {
            return server.ApplyAction(ref action);
        }

        [Fact]
        public void ActionsReachTheMiddleware()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                Server server = DataModelTests.NewServer();

                // Handle 206 is a device in the sample, so Isdi's handle check passes and the line
                // ends in None.
                Assert.True(Apply(server, new DiskMarkAsSpare { Handle = 206 }));
                // Handle, sourceHandle and cngMaster stay 0, which Isdi's check accepts;
                // Strip_64kB arrives as stripSize=64 and the disk list as 204,206.
                Assert.True(Apply(server, new VolumeCreate
                {
                    RaidLevel = RaidLevel.Raid1, VolumeName = "New", Size = 70000, StripSize = StripSize.Strip_64kB,
                    NonSourceDisks = new LinkedList<uint>(new uint[] { 204, 206 }),
                }));
                // Reading DataModel builds the model, whose translation maps an accelerated disk
                // to its single-disk Raid0 volume; the next action is expected to follow that map.
                Assert.NotNull(server.DataModel);
                // Disk 205 is accelerated in the sample, so the middleware sees
                // VolumeHealthyRecover on volume 403 rather than DiskMarkAsHealthy on the disk;
                // disk 206 in the single-disk test shows the plain case.
                Assert.True(Apply(server, new DiskMarkAsNormal { Handle = 205 }));

                Assert.Equal(new[]
                {
                    "DiskMarkAsSpare handle=206 -> None",
                    "VolumeCreate handle=0 validate=Validate raidLevel=Raid1 name=New sizeMb=70000 stripSize=64 sourceHandle=0 diskHandles=204,206 isNvCacheVolCreate=False cngSetting=Auto cngMaster=0 -> None",
                    "VolumeHealthyRecover handle=403 -> None",
                }, state.Journal);
            }
        }

        /// <summary>
        /// Each row pairs an action with the one journal line it must produce. VolumeModify with
        /// ValidateOnly gives validate=ModifyValidateOnly. VolumeIrrtCreate becomes VolumeCreate
        /// with SourceDisk as sourceHandle, MasterDisk as cngMaster and ManualSyncMode as
        /// cngSetting=Manual, and its unset Size gives sizeMb=0. The coalescer policy goes out
        /// under the VolumeSetCachePolicy action type.
        /// </summary>
        public static IEnumerable<object[]> Parameters()
        {
            yield return new object[] { new VolumeModify { RaidLevel = RaidLevel.Raid5, VolumeName = "Grown", Size = 2000, Source = 401, StripSize = StripSize.Strip_128kB, NonSourceDisks = new LinkedList<uint>(new uint[] { 206 }), ValidateOnly = true },
                "VolumeModify handle=0 validate=ModifyValidateOnly raidLevel=Raid5 name=Grown sizeMb=2000 stripSize=128 sourceHandle=401 diskHandles=206 isNvCacheVolCreate=False cngSetting=Auto cngMaster=0 -> None" };
            yield return new object[] { new VolumeIrrtCreate { RaidLevel = RaidLevel.RaidCnG, VolumeName = "Recovery", MasterDisk = 203, SourceDisk = 203, ManualSyncMode = true, StripSize = StripSize.Strip_64kB, NonSourceDisks = new LinkedList<uint>(new uint[] { 206 }) },
                "VolumeCreate handle=0 validate=Validate raidLevel=RaidCnG name=Recovery sizeMb=0 stripSize=64 sourceHandle=203 diskHandles=206 isNvCacheVolCreate=False cngSetting=Manual cngMaster=203 -> None" };
            yield return new object[] { new VolumeVerifyParity { Handle = 401, Repair = true }, "VolumeVerify handle=401 doRepair=True -> None" };
            yield return new object[] { new VolumeRebuild { VolumeHandle = 401, DiskHandle = 206 }, "VolumeRebuild handle=401 diskHandle=206 -> None" };
            yield return new object[] { new DiskUnlock { Handle = 201, Password = "secret" }, "DiskUnlock handle=201 password=secret -> None" };
            yield return new object[] { new VolumeSetCachePolicy { Handle = 401, ReadPolicy = 1, WritePolicy = VolumeCacheWritePolicy.WriteThroughCacheOn },
                "VolumeSetCachePolicy handle=401 cacheReadPolicy=1 cacheWritePolicy=WriteThroughCacheOn -> None" };
            // WritePolicyEnable is left false, so the write side goes out as Disabled.
            yield return new object[] { new VolumeSetCoalescerPolicy { Handle = 401, ReadPolicyEnable = true },
                "VolumeSetCachePolicy handle=401 coalescerReadPolicy=Enabled coalescerWritePolicy=Disabled -> None" };
        }

        [Theory]
        [MemberData(nameof(Parameters))]
        public void ActionParametersAreMappedToTheMiddleware(BaseAction action, string journalLine)
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                // Goes to the singleton without a Server or data model; Assert.Single also proves
                // that each action makes exactly one middleware call.
                Assert.True(StorageActions.SingletonInstance.ApplyAction(action));
                Assert.Equal(journalLine, Assert.Single(state.Journal));
            }
        }

        [Fact]
        public void DiskActionsOnASingleDiskRaid0GoToItsVolume()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                Server server = DataModelTests.NewServer();
                Assert.NotNull(server.DataModel);

                // Disk 205 is accelerated, so its mode change goes to its volume 403 as
                // NVMSetCacheVolMode; disk 206 is not, so NVMSetNVCacheMode goes to the disk
                // itself.
                Assert.True(Apply(server, new NVCacheAccelerateDisk { DiskId = 205, NewMode = 2 }));
                Assert.True(Apply(server, new NVCacheAccelerateDisk { DiskId = 206, NewMode = 2 }));
                Assert.True(Apply(server, new DiskMarkAsNormal { Handle = 206 }));

                Assert.Equal(new[]
                {
                    "NVMSetCacheVolMode deviceHandle=403 newMode=2 -> None",
                    "NVMSetNVCacheMode deviceHandle=206 newMode=2 -> None",
                    "DiskMarkAsHealthy handle=206 -> None",
                }, state.Journal);
            }
        }

        [Fact]
        public void FailedActionComesBackWithItsErrorAndIsLogged()
        {
            // The server's log is written to Console.Out, so it is captured here and restored in
            // finally; a failing assertion then cannot leave later tests writing into the
            // StringWriter.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                // Handle 999 is not in the sample state file, so Isdi answers InvalidHandle.
                BaseAction action = new DiskMarkAsSpare { Handle = 999 };
                Console.SetOut(log);
                try
                {
                    Assert.False(DataModelTests.NewServer().ApplyAction(ref action));
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Equal(SdiError.InvalidHandle, action.Error);
                // The logged message names the action by its full type name.
                Assert.Contains("ERROR DM_9_5_5 Cannot start service: IAStorUtil.StorageAction.DiskMarkAsSpare.", log.ToString());
            }
        }

        [Fact]
        public void ActionWithoutAnOverloadFailsWithoutReachingTheMiddleware()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                UnknownAction action = new UnknownAction();
                Assert.False(StorageActions.SingletonInstance.ApplyAction(action));
                // Error stays None and the journal stays empty, so the refusal happens before any
                // middleware call.
                Assert.Equal(SdiError.None, action.Error);
                Assert.Empty(state.Journal);
            }
        }

        [Fact]
        public void FirstActionsOfNewTypesFromSeveralThreadsAllGetAnAnswer()
        {
            // Makes one Probe per exported class of the core library. Classes with open generic
            // parameters are left out because a Probe of such a type cannot be created. No state
            // file is needed here: an action without a mapping never reaches the middleware, as
            // the test above shows.
            BaseAction[] probes = typeof(object).Assembly.GetExportedTypes().Where(t => t.IsClass && !t.ContainsGenericParameters)
                .Select(t => (BaseAction)Activator.CreateInstance(typeof(Probe<>).MakeGenericType(t))).ToArray();
            ConcurrentBag<Exception> faults = new ConcurrentBag<Exception>();
            // The barrier releases all four threads together, so their first actions of new types
            // overlap.
            Barrier barrier = new Barrier(4);
            Thread[] threads = Enumerable.Range(0, 4).Select(k => new Thread(() =>
            {
                barrier.SignalAndWait();
                // Thread k takes every fourth probe from index k, for example thread 1 takes 1, 5,
                // 9 and so on, so each probe is sent exactly once.
                for (int i = k; i < probes.Length; i += 4)
                {
                    try
                    {
                        // The result is not checked; only an answer without an exception is
                        // required.
                        StorageActions.SingletonInstance.ApplyAction(probes[i]);
                    }
                    catch (Exception e)
                    {
                        // Exceptions are gathered here and asserted on the test thread, where they
                        // fail the test.
                        faults.Add(e);
                    }
                }
            })).ToArray();
            foreach (Thread thread in threads)
                thread.Start();
            // Each thread gets 10 seconds, so a hang fails the test instead of blocking the run.
            Assert.All(threads, thread => Assert.True(thread.Join(10000)));
            Assert.Empty(faults);
        }
    }
}
