/*
 * One port's row: its controller, name, hot-plug and presence flags, and SCSI address parts,
 * marked serializable for SystemData.Ports.
 */
using System;

namespace IAStorUtil
{
    [Serializable]
    public class PortTable
    {
        public uint Id { get; set; }
        public uint ControllerId { get; set; }
        public string PortName { get; set; }
        public bool IsInternal { get; set; }
        public bool HotPlugCapable { get; set; }
        public bool Interlock { get; set; }
        public bool ColdPresenceDetect { get; set; }
        public bool Populated { get; set; }
        public bool MultiplierAttached { get; set; }
        public uint ParentPortId { get; set; }
        /// <summary>
        /// The four SCSI address parts are bytes, so each ranges from 0 to 255.
        /// </summary>
        public byte ScsiController { get; set; }
        public byte ScsiPort { get; set; }
        public byte ScsiDevice { get; set; }
        public byte ScsiLun { get; set; }
    }
}
