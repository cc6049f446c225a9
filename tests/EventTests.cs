/*
 * Checks that a Server delivers storage and user-settings events to remoted sinks. Each Sink puts
 * every callback into a blocking queue, and the test takes from it with a timeout, so a missing
 * event shows up as null instead of a hang. The first test runs a real EventEngine over a
 * StateFile. The second drives EventSinks directly. The third makes one sink's callback throw and
 * expects that sink to get no further events.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using IAStorDataMgr;
using IAStorUtil;
using IAStorUtil.Events;
using IAStorUtil.Remoting;
using IAStorUtil.StorageAction;
using Middleware;
using Xunit;

namespace IAStorDataMgrSvc.Tests
{
    public class EventTests
    {
        class Sink : MarshalByRefObject, IEventSink
        {
            /// <summary>
            /// Callbacks come in on remoting threads, so this queue lets the test thread wait for
            /// them.
            /// </summary>
            private readonly BlockingCollection<string> mEvents = new BlockingCollection<string>();

            public bool Throws { get; set; }

            public void StorageDataChanged(SystemData data)
            {
                // Only the first volume's name is recorded, and this fails when the data has no
                // volumes.
                Record("data " + data.Volumes.First().VolumeName);
            }

            public void UserSettingsChanged(string user)
            {
                Record("user " + user);
            }

            /// <returns>The next event, or null when none comes within the time.</returns>
            public string Next(int milliseconds = 5000)
            {
                string e;
                return mEvents.TryTake(out e, milliseconds) ? e : null;
            }

            private void Record(string e)
            {
                // The event is stored before the throw, so a failing sink still shows what it was
                // sent.
                mEvents.Add(e);
                if (Throws)
                    throw new RemotingException("The client has gone away.");
            }
        }

        [Fact]
        public void RegisteredSinkIsToldOfStorageAndUserSettingChanges()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            {
                EventEngine engine = new EventEngine(() => new DataTranslator().GetSystemData);
                Server server = new Server(engine, new FormattedLog(Log.Instance));
                Sink sink = new Sink();
                ObjRef sinkRef = RemotingServices.Marshal(sink);
                Assert.True(server.Register(sinkRef));
                // The engine starts after registration, and finally stops it even if an assertion
                // fails.
                engine.Start();
                try
                {
                    StorageState edited = StateFile.Sample();
                    ((DeviceVolumeTable)edited.Devices.Single(d => d.deviceHandle == 401)).serialNo = "Edited";
                    state.Write(edited);
                    Assert.Equal("data Edited", sink.Next());

                    BaseAction action = new DiskMarkAsSpare { Handle = 206 };
                    // Applying an action is expected to raise another data event that still shows
                    // the edited name.
                    Assert.True(server.ApplyAction(ref action));
                    Assert.Equal("data Edited", sink.Next());

                    Assert.True(server.OnUserSettingsChange("user1"));
                    Assert.Equal("user user1", sink.Next());

                    Assert.True(server.Unregister(sinkRef));
                    server.OnUserSettingsChange("user2");
                    server.ApplyAction(ref action);
                    // The shorter 1.5 s wait keeps the test quick, because no event should arrive
                    // after unregistering.
                    Assert.Null(sink.Next(1500));
                }
                finally
                {
                    engine.Stop();
                }
            }
        }

        [Fact]
        public void SinksAreKeptOncePerObjRefInReusedSlots()
        {
            EventSinks sinks = new EventSinks();
            Sink first = new Sink(), second = new Sink(), third = new Sink();
            ObjRef firstRef = RemotingServices.Marshal(first);

            Assert.False(sinks.Add(null));
            Assert.True(sinks.Add(firstRef));
            // Adding the same ObjRef again still succeeds but stores it only once.
            Assert.True(sinks.Add(firstRef));
            Assert.Single(sinks);

            Assert.True(sinks.Add(RemotingServices.Marshal(second)));
            Assert.True(sinks.Remove(firstRef));
            Assert.False(sinks.Remove(firstRef));
            // Third takes the slot that first freed, so the enumeration order is third, then
            // second.
            Assert.True(sinks.Add(RemotingServices.Marshal(third)));
            Assert.Equal(new IEventSink[] { third, second }, sinks);
        }

        [Fact]
        public void SinkOfAClientThatHasGoneIsDropped()
        {
            Server server = new Server(new EventEngine(() => null), new FormattedLog(Log.Instance));
            Sink gone = new Sink { Throws = true }, live = new Sink();
            server.Register(RemotingServices.Marshal(gone));
            server.Register(RemotingServices.Marshal(live));

            server.OnUserSettingsChange("user1");
            Assert.Equal("user user1", gone.Next());
            Assert.Equal("user user1", live.Next());
            // The pause gives the server time to drop the failing sink before the next change is
            // sent.
            Thread.Sleep(200);

            server.OnUserSettingsChange("user2");
            Assert.Equal("user user2", live.Next());
            Assert.Null(gone.Next(500));
        }
    }
}
