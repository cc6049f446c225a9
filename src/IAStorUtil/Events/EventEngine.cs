using System;
using System.Threading;
using Middleware;

namespace IAStorUtil.Events
{
    /// <summary>
    /// Raises Handler with fresh data from its data source when the middleware's state changes,
    /// which it checks once a second while started, and at once on NotifyAction.
    /// </summary>
    public class EventEngine
    {
        private readonly Func<SystemData> mDataSource;
        private Timer mTimer;
        private uint mSataStateCrc;
        private uint mRaidStateCrc;

        public EventEngine(Func<SystemData> dataSource)
        {
            mDataSource = dataSource;
        }

        public event EventHandler<StorageEventArgs> Handler;

        public void Start()
        {
            mSataStateCrc = Isdi.getSataStateCrc();
            mRaidStateCrc = Isdi.getRaidStateCrc();
            mTimer = new Timer(CheckState, null, 1000, 1000);
        }

        public void Stop()
        {
            if (mTimer != null)
                mTimer.Dispose();
        }

        /// <summary>
        /// Tells the clients now, after a storage action.
        /// </summary>
        public void NotifyAction()
        {
            Raise();
        }

        private void CheckState(object state)
        {
            uint sataStateCrc = Isdi.getSataStateCrc();
            uint raidStateCrc = Isdi.getRaidStateCrc();
            if (sataStateCrc != mSataStateCrc || raidStateCrc != mRaidStateCrc)
            {
                mSataStateCrc = sataStateCrc;
                mRaidStateCrc = raidStateCrc;
                Raise();
            }
        }

        private void Raise()
        {
            SystemData data = mDataSource();
            EventHandler<StorageEventArgs> handler = Handler;
            if (data != null && handler != null)
                handler(this, new StorageEventArgs(data));
        }
    }
}
