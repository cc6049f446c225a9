using System;
using System.Collections.Generic;
using IAStorUtil;
using System.Globalization;

namespace IAStorDataMgr
{
    /// <summary>
    /// Used to translate the appropriate data when there are Pmps attached
    /// </summary>
    public static class PmpTranslator
    {
        /// <summary>
        /// Translate the appropriate data when there are Pmps attached
        /// </summary>
        /// <param name="sysData">data model to be translated</param>
        public static void Translate(SystemData sysData)
        {
            foreach (PortTable port in sysData.Ports)
            {
                // A port with a multiplier becomes the parent of every other non-multiplier port
                // on the same SCSI port number.
                if (port.MultiplierAttached == true)
                {
                    foreach (PortTable port1 in sysData.Ports)
                    {
                        if (port1.Id != port.Id &&
                            port1.ScsiPort == port.ScsiPort &&
                            port1.MultiplierAttached != true)
                        {
                            port1.ParentPortId = port.Id;
                            // A port named before this multiplier came up is named again here.
                            port1.PortName = String.Format(CultureInfo.InvariantCulture,
                                "{0}:{1}", port1.ScsiPort, port1.ScsiDevice);
                        }
                    }
                }

                // Child ports are named "port:device", e.g. ScsiPort 2, ScsiDevice 1 gives "2:1";
                // ports with no parent are named "2".
                if (port.ParentPortId != 0)
                {
                    port.PortName = String.Format(CultureInfo.InvariantCulture,
                        "{0}:{1}", port.ScsiPort, port.ScsiDevice);
                }
                else
                {
                    port.PortName = String.Format(CultureInfo.InvariantCulture,
                        "{0}", port.ScsiPort);
                }
            }

            // Multiplier ports are collected first and removed afterwards, because removing from
            // Ports while enumerating it would throw.
            List<PortTable> removePorts = new List<PortTable>();
            foreach (PortTable port in sysData.Ports)
            {
                if (port.MultiplierAttached == true)
                {
                    removePorts.Add(port);
                }
            }

            foreach (PortTable port in removePorts)
            {
                sysData.Ports.Remove(port);
            }
        }
    }
}
