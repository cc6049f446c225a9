/*
 * Tests starting and stopping Manager and EventRelay over TCP remoting, on the Address and Port
 * from app settings. Parallel test runs are turned off because these tests share that port with
 * each other. Other tests also use the IASTOR_STATE variable and the preferences file.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IAStorDataMgr;
using IAStorUtil;
using IAStorUtil.Remoting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IAStorDataMgrSvc.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void StartedManagerAnswersPingOverRemoting()
        {
            using (StateFile state = new StateFile(StateFile.Sample()))
            using (Manager manager = new Manager(new FormattedLog(Log.Instance)))
            {
                manager.Start();
                // GetObject only builds a proxy, so the first connection is made by Ping.
                IServer server = (IServer)Activator.GetObject(typeof(IServer), "tcp://localhost:" + ConfigurationManager.AppSettings["Port"] + "/" + EventRelay.ObjectUri);
                bool answered = false;
                // Up to 50 tries 100 ms apart wait about five seconds for the listener to come up
                // after Start.
                for (int i = 0; i < 50 && !answered; i++)
                {
                    try
                    {
                        answered = server.Ping();
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        Thread.Sleep(100);
                    }
                }
                manager.Stop();
                Assert.True(answered);
            }
        }

        [Fact]
        public void ManagerWithoutALogDoesNotStart()
        {
            using (Manager manager = new Manager(null))
            {
                // Without a log, Start reports failure, and Stop must still be safe to call
                // afterwards.
                Assert.False(manager.Start());
                manager.Stop();
            }
        }

        [Fact]
        public void RelayWhosePortIsTakenStopsCleanly()
        {
            TcpListener holder = new TcpListener(IPAddress.Parse(ConfigurationManager.AppSettings["Address"]), int.Parse(ConfigurationManager.AppSettings["Port"]));
            // Holding the port makes relay.Start throw SocketException, and Stop must still
            // succeed afterwards.
            holder.Start();
            try
            {
                EventRelay relay = new EventRelay(new FormattedLog(Log.Instance) { ResourceManager = IAStorDataMgr.L10N.IAStorDataMgr.ResourceManager });
                Assert.ThrowsAny<SocketException>(() => relay.Start());
                relay.Stop();
            }
            finally
            {
                holder.Stop();
            }
        }
    }
}
