using System.Collections;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using IAStorUtil;
using IAStorUtil.Events;

namespace IAStorDataMgr
{
    /// <summary>
    /// Joins the service to its clients: publishes the Server over a TCP remoting channel on this
    /// machine (Address and Port in App.config) and runs the EventEngine that tells them when
    /// storage changes.
    /// </summary>
    public class EventRelay
    {
        /// <summary>
        /// The object URI under which clients find the Server.
        /// </summary>
        public const string ObjectUri = "IAStorDataMgr.rem";

        private FormattedLog mLog;
        private EventEngine mEngine;
        private Server mServer;
        private TcpChannel mChannel;

        public EventRelay(FormattedLog log)
        {
            mLog = log;
        }

        public void Start()
        {
            mEngine = new EventEngine(() => new DataTranslator().GetSystemData);
            mServer = new Server(mEngine, mLog);

            IDictionary properties = new Hashtable();
            properties["name"] = "IAStorDataMgr";
            properties["port"] = ConfigurationManager.AppSettings["Port"];
            properties["bindTo"] = ConfigurationManager.AppSettings["Address"];
            properties["machineName"] = ConfigurationManager.AppSettings["Address"];
            // Clients hand Register an ObjRef of their sink, which only a full filter level accepts.
            BinaryServerFormatterSinkProvider serverSinks = new BinaryServerFormatterSinkProvider();
            serverSinks.TypeFilterLevel = TypeFilterLevel.Full;
            mChannel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverSinks);
            ChannelServices.RegisterChannel(mChannel, false);

            RemotingServices.Marshal(mServer, ObjectUri);
            mEngine.Start();
            mLog.WriteActionSuccess("DM_1_0_31");
        }

        public void Stop()
        {
            if (mChannel != null)
            {
                mEngine.Stop();
                RemotingServices.Disconnect(mServer);
                ChannelServices.UnregisterChannel(mChannel);
            }
            mLog.WriteActionSuccess("DM_1_0_4");
        }
    }
}
