/*
 * Exposes the storage data model, preferences and storage actions to remote clients over .NET
 * Remoting, and pushes notifications back to the client event sinks they register. The constructor
 * subscribes to the event engine, so each event it raises is forwarded through
 * OnStorageDataChanged to every registered sink. OnUserSettingsChange fans out to the sinks in the
 * same way, with one thread-pool work item per sink. A sink whose call throws RemotingException is
 * dropped from the shared sink collection, while any other exception is only logged. ApplyAction
 * passes the action to the storage action singleton and then calls NotifyAction on the engine.
 */
using System;
using System.Collections.Generic;
using IAStorUtil;
using System.Threading;
using IAStorUtil.Preferences;
using IAStorUtil.StorageAction;
using System.Runtime.Remoting;
using System.Security.Permissions;
using IAStorUtil.Remoting;
using System.Runtime.Remoting.Lifetime;
using IAStorUtil.Events;

namespace IAStorDataMgr
{
    /// <summary>
    /// Remoting server that talks to the clients
    /// </summary>
    public class Server : MarshalByRefObject, IAStorUtil.Remoting.IServer
    {
        #region Members

        private FormattedLog mLog;
        private EventEngine mEngine;

        /// <summary>
        /// Registered client event sinks
        /// </summary>
        private EventSinks mEventSinks = new EventSinks();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Server(EventEngine engine, FormattedLog log)
        {
            mEngine = engine;
            mLog = log;
            // From construction on, every Handler event raised by the engine reaches all
            // registered sinks through EventEngineHandler.
            engine.Handler += new EventHandler<StorageEventArgs>(EventEngineHandler);
        }

        private void EventEngineHandler(object sender, StorageEventArgs e)
        {
            OnStorageDataChanged(e.Data);
        }

        #endregion

        #region IServer Members

        /// <summary>
        /// Get the system data model
        /// </summary>
        public SystemData DataModel
        {
            get
            {
                // Stays null if building the model throws, and the exception goes only to the
                // debug log, so callers must handle a null model.
                SystemData data = null;
                try
                {
                    // A new translator is created on every read, and this server keeps no model of
                    // its own.
                    DataTranslator translator = new DataTranslator();
                    data = translator.GetSystemData;
                }
                catch (Exception ex)
                {
                    mLog.WriteDebugInfo(ex.ToString());
                }

                return data;
            }
        }

        /// <summary>
        /// Gets the SystemPreferences
        /// </summary>
        public SystemPreferences Preferences
        {
            // Each read calls Create again, so the server holds no copy of the preferences.
            get { return SystemPreferencesBuilder.Create(); }
        }

        /// <summary>
        /// Change the SystemPreferences
        /// </summary>
        /// <param name="preferences">New Preferences</param>
        /// <returns>status</returns>
        public bool OnSystemPreferencesChange(SystemPreferences preferences)
        {
            return SystemPreferencesBuilder.Write(preferences);
        }

        /// <summary>
        /// ApplyAction
        /// </summary>
        /// <param name="action">Storage Action</param>
        /// <returns>status</returns>
        public bool ApplyAction(ref BaseAction action)
        {
            bool bResult = false;
            try
            {
                bResult = StorageActions.SingletonInstance.ApplyAction(action);
                // A failed action is logged with its type and Error under DM_9_5_5, and false
                // still reaches the caller.
                if (bResult == false)
                {
                    mLog.WriteActionError("DM_9_5_5", new object[] { action.GetType().ToString(), action.Error.ToString() });                    
                }

                // Runs after both success and failure, but is skipped if ApplyAction threw.
                mEngine.NotifyAction();
            }
            catch (Exception ex)
            {
                mLog.WriteDebugInfo(ex.ToString());
            }

            return bResult;
        }

        /// <summary>
        /// This is an event and calls the event in the client asynchronously
        /// </summary>
        /// <param name="user">User Credentials</param>
        /// <returns>status</returns>
        public bool OnUserSettingsChange(string user)
        {
            // Each sink gets its own queued work item, so a slow or unreachable client doesn't
            // hold up the others or the caller; true is returned before any delivery finishes.
            foreach (IEventSink sink in mEventSinks)
            {
                // The sink is handed over as the state object rather than captured from the loop,
                // so each work item calls its own sink.
                ThreadPool.QueueUserWorkItem(delegate(object o)
                {
                    IEventSink p = o as IEventSink;
                    try
                    {
                        p.UserSettingsChanged(user);
                    }
                    catch (RemotingException)
                    {
                        // A RemotingException is taken to mean the client is gone, so its sink is
                        // removed to stop further calls; this runs on a pool thread while other
                        // work items may be using the same collection.
                        mEventSinks.Remove(p);
                    }
                    catch (Exception ex)
                    {
                        mLog.WriteDebugInfo(ex.ToString());
                    }
                }, sink);
            }

            return true;
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        /// <returns>status</returns>
        public bool Ping()
        {
            return true;
        }

        /// <summary>
        /// Registers the event handler
        /// </summary>
        /// <param name="obj">Instance of remote object</param>
        /// <returns>status</returns>
        public bool Register(ObjRef obj)
        {
            return mEventSinks.Add(obj);
        }

        /// <summary>
        /// Unregisters the event handler
        /// </summary>
        /// <param name="obj">Instanace of remote object</param>
        /// <returns>status</returns>
        public bool Unregister(ObjRef obj)
        {
            return mEventSinks.Remove(obj);
        }

        #endregion

        #region MarshalByRefObject Members

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override Object InitializeLifetimeService()
        {
            // A null lease makes the lifetime infinite, so remoting never disconnects this server
            // for inactivity.
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Notifies any client listening that the data has changed.
        /// </summary>
        protected void OnStorageDataChanged(SystemData data)
        {
            foreach (IEventSink sink in mEventSinks)
            {
                ThreadPool.QueueUserWorkItem(delegate(object o)
                {
                    IEventSink p = o as IEventSink;
                    try
                    {
                        // All work items capture the same data argument, so every sink is sent the
                        // same SystemData instance.
                        p.StorageDataChanged(data);
                    }
                    catch (RemotingException)
                    {
                        // Same rule as for user settings: an unreachable sink is removed, other
                        // errors are only logged.
                        mEventSinks.Remove(p);
                    }
                    catch (Exception ex)
                    {
                        mLog.WriteDebugInfo(ex.ToString());
                    }
                }, sink);
            }
        }

        #endregion
    }
}
