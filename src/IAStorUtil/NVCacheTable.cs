/*
 * One NV cache entry in the storage data model, marked serializable so it can reach clients by
 * value in SystemData.Nvcs.
 */
using System;

namespace IAStorUtil
{
    [Serializable]
    public class NVCacheTable
    {
        public string SerialNo { get; set; }
        public uint AcceleratedVolHandle { get; set; }
        public uint AcceleratedDiskHandle { get; set; }
        public uint VolUsedAsCache { get; set; }
        public uint CacheSize { get; set; }
        public uint NvcacheMode { get; set; }
        public uint CacheHealth { get; set; }
        public double ModeChangePercentComplete { get; set; }
    }
}
