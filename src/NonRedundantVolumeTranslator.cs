using IAStorUtil;

namespace IAStorDataMgr
{
    /// <summary>
    /// Marks volumes that still serve their data but have lost their redundancy.
    /// </summary>
    public static class NonRedundantVolumeTranslator
    {
        public static void Translate(SystemData sysData)
        {
            foreach (VolumeTable volume in sysData.Volumes)
            {
                if (volume.RawVolumeState == Middleware.VolumeState.VolStateNonRedundant)
                {
                    volume.State = VolumeState.NormalMarkedDegraded;
                }
            }
        }
    }
}
