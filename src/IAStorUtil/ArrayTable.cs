/*
 * One array's row in the storage data model, held as settable properties and marked serializable
 * so it can travel inside SystemData.
 */
using System;
using Middleware;

namespace IAStorUtil
{
    [Serializable]
    public class ArrayTable
    {
        public uint Id { get; set; }
        public uint ControllerId { get; set; }
        public string ArrayName { get; set; }
        /// <summary>
        /// The middleware's own array state; OfflineArrayTranslator checks it for ArrStateOffline.
        /// </summary>
        public ArrayState RawState { get; set; }
        public uint TotalSize { get; set; }
        public uint FreeSize { get; set; }
        public bool WriteCacheEnabled { get; set; }
        public bool Encrypted { get; set; }
        public ulong MinDiskSizeInBytes { get; set; }
        public bool IsBusy { get; set; }
    }
}
