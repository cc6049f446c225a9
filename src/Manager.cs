namespace IAStorDataMgr
{
    using IAStorUtil;
    using System;
    using System.Threading;

    /// <summary>
    /// Provides the manage action used by the IAStor Data Management service.
    /// </summary>
    /// 
    /// <code>
    /// using (Manager manager = new Manager(new FormattedLog(Log.Instance)))
    /// {
    ///     manager.Start();
    /// }
    /// </code>
    /// 
    /// <seealso cref="FormattedLog"/>    
    public class Manager : IDisposable
    {
        private FormattedLog mLog;
        private EventRelay mRelay = null;

        /// <summary>
        /// Creates a new instance of the Manager class.
        /// </summary>
        /// 
        /// <seealso cref="FormattedLog"/>
        /// 
        /// <param name="log">A FormattedLog to use for logging internal actions.</param>
        public Manager(FormattedLog log)
        {
            // Only a non-null log creates the relay. Otherwise both fields stay null, and Stop
            // checks for that.
            if (log != null)
            {
                mLog = log;
                // Log keys such as "DM_1_0_1" are resolved through this resource class, so it must
                // be set before the relay or Start writes anything.
                mLog.ResourceManager = L10N.IAStorDataMgr.ResourceManager;
                mRelay = new EventRelay(mLog);
            }
        }

        /// <summary>
        /// Start the core functionality of the Manager. This API is safe to 
        /// call from the UI thread.
        /// 
        /// The design of this class is such that it is ok for it to run forever,
        /// calling the Dispose() API seems more prudent.
        /// </summary>
        /// 
        /// <returns>true if the manager has started.</returns>
        public bool Start()
        {
            // Without a log there is no relay to start (see the constructor).
            if (mRelay == null)
                return false;

            //  Do startup work off the UI thread.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                // Any exception from relay startup is caught here and logged under "DM_1_0_2",
                // because nothing on the worker thread can report it back to the caller.
                try
                {
                    // The start message is written before the relay starts, so it appears even
                    // when the relay then fails.
                    mLog.WriteActionSuccess("DM_1_0_1");
                    mRelay.Start();
                }
                catch (Exception e)
                {
                    mLog.WriteActionError("DM_1_0_2", e);
                }
            });
            
            // True whenever there is a relay, returned before the queued work has run. Relay
            // failures show up only in the log.
            return true;
        }

        /// <summary>
        /// Stops the Manager. This method is safe to call from the UI thread.
        /// </summary>
        public void Stop()
        {
            if (mRelay != null)
                mRelay.Stop();
        }

        #region IDisposable support

        /// <summary>
        /// Disposes of resources at exit.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool mDisposed = false;

        /// <summary>
        /// Disposes of resources at exit.
        /// </summary>
        /// 
        /// <param name="disposing">true if the manager is being disposed.</param>
        private void Dispose(bool disposing)
        {
            // Only records that disposal happened. The relay is stopped through Stop, not here.
            if (!mDisposed)
            {
                mDisposed = true;
            }
        }

        /// <summary>
        /// Destroys a Manager when the GC has no use for it.
        /// </summary>
        ~Manager()
        {
            Dispose(false);
        }

        #endregion
    }
}
