/*
 * Carries the SystemData snapshot that EventEngine passes to each Handler subscriber.
 */
using System;

namespace IAStorUtil.Events
{
    public class StorageEventArgs : EventArgs
    {
        public StorageEventArgs(SystemData data)
        {
            Data = data;
        }

        public SystemData Data { get; private set; }
    }
}
