using IAStorUtil;

namespace IAStorDataMgr
{
    /// <summary>
    /// Class to mark volumes whose RAID type is not supported by the current RST driver.
    /// </summary>
    public sealed class IncompatibleVolumeTranslator
    {
        /// <summary>
        /// Private so the class is never instantiated; Translate is used statically.
        /// </summary>
        private IncompatibleVolumeTranslator()
        { 
        }

        /// <summary>
        /// Determines the volume RST driver state if this is an unsupported RAID type
        /// </summary>
        /// <param name="dataIn">Reference to the system data</param>
        /// <returns>Modified System Data</returns>
        public static SystemData Translate(SystemData dataIn)
        {
            foreach (IAStorUtil.VolumeTable item in dataIn.Volumes)
            {
                RaidLevelTable raidLevel = dataIn.GetRaidLevelById(item.RaidLevelId);
                // A volume whose RAID level maps to Unknown is taken as unsupported by the current
                // driver.
                if (raidLevel.RaidLevel == RaidType.Unknown)
                {
                    item.State = VolumeState.RSTe_UnsupportedRAIDType;
                }
            }

            // The same object is changed in place and returned, so callers may chain it or ignore
            // the result.
            return dataIn;
        }
    }
}
