/*
 * Maps a numeric controller device ID from the middleware's hardware version table to a display
 * name, using a fixed table built once by the static constructor. IDs absent from the table
 * resolve to a shared default name, so callers get a name for any controller.
 */
using System;
using System.Collections.Generic;
using Middleware;
using Microsoft.Win32;

namespace IAStorDataMgr
{
    internal class ControllerInfo
    {
        #region Global Variables
        /// <summary>
        /// Keyed by device ID; it is filled only in the static constructor and only read
        /// afterwards, so lookups need no locking.
        /// </summary>
        private static Dictionary<uint, string> DevIdLookupTable;
        /// <summary>
        /// Returned whenever the device ID has no entry in the lookup table.
        /// </summary>
        private static String DefaultControllerName = "Unknown Controller";
        #endregion Global Variables

        #region Constructors
        // private constructor to prevent instantiation
        private ControllerInfo()
        {
        }
        #endregion Constructors

        #region Local Methods

        /// <summary>
        /// Static constructor to set up the Devid to Controller String table
        /// </summary>
        static ControllerInfo()
        {
            // Dictionary.Add throws on a repeated key, and an exception here makes the whole type
            // unusable, so each ID added below must differ from every existing one.
            DevIdLookupTable = new Dictionary<uint, string>();
            DevIdLookupTable.Add(9857,"Intel(R) ESB2 SATA AHCI Controller");
            DevIdLookupTable.Add(10177,"Intel(R) ICH7R/DH SATA AHCI Controller");
            DevIdLookupTable.Add(10181,"Intel(R) ICH7M/MDH SATA AHCI Controller");
            DevIdLookupTable.Add(10273,"Intel(R) ICH8R/DH/DO SATA AHCI Controller");
            DevIdLookupTable.Add(10281,"Intel(R) ICH8M-E/M SATA AHCI Controller");
            DevIdLookupTable.Add(10530,"Intel(R) ICH9R/DO/DH SATA AHCI Controller");
            DevIdLookupTable.Add(10537,"Intel(R) ICH9M-E/M SATA AHCI Controller");
            DevIdLookupTable.Add(14850,"Intel(R) ICH10D/DO SATA AHCI Controller");
            DevIdLookupTable.Add(14882,"Intel(R) ICH10R SATA AHCI Controller");
            DevIdLookupTable.Add(15145, "Intel(R) 5 Series 4 Port SATA AHCI Controller");
            DevIdLookupTable.Add(15151, "Intel(R) 5 Series 6 Port SATA AHCI Controller");
            DevIdLookupTable.Add(15138, "Intel(R) 5 Series/3400 Series SATA AHCI Controller");
            
            DevIdLookupTable.Add(7170, "Intel(R) Desktop/Workstation/Server Express Chipset SATA AHCI Controller");
            DevIdLookupTable.Add(7171, "Intel(R) Mobile Express Chipset SATA AHCI Controller");
            
            DevIdLookupTable.Add(7682, "Intel(R) 7 Series/C216 Chipset Family SATA AHCI Controller");
            DevIdLookupTable.Add(7683, "Intel(R) 7 Series Chipset Family SATA AHCI Controller");

            DevIdLookupTable.Add(9858,"Intel(R) ESB2 SATA RAID Controller");
            DevIdLookupTable.Add(10179,"Intel(R) ICH7R/DH SATA RAID Controller");
            DevIdLookupTable.Add(10182,"Intel(R) ICH7MDH SATA RAID Controller");
            DevIdLookupTable.Add(10274,"Intel(R) Desktop/Workstation/Server Express Chipset SATA RAID Controller");
            DevIdLookupTable.Add(10282,"Intel(R) Mobile Express Chipset SATA RAID Controller");
        }

        /// <summary>
        /// Method used to return the Controller String for a given controller type
        /// </summary>
        /// <param name="verTable">The hardware version table obtained from the middleware 
        /// which should contain the device ID</param>
        /// <returns>The system name for the controller</returns>
        public static string getControllerString(HardwareVerTable verTable)
        {
            String retVal = null;
            try
            {
                // The device ID is cast to uint to match the table key. For example, an ID of 7682
                // returns the name added with that key, while an ID with no entry makes
                // TryGetValue fail and falls through to the default name.
                if (!DevIdLookupTable.TryGetValue((uint)verTable.deviceId, out retVal))
                {
                    retVal = DefaultControllerName;
                }
            }
            catch (System.ArgumentNullException)
            {
                // An ArgumentNullException during the lookup also yields the default name instead
                // of propagating; other exceptions still reach the caller.
                retVal = DefaultControllerName;
            }
            return retVal;
        }

        #endregion Local Methods
    }
}
