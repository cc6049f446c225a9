/*
 * Walks every array. For each one whose RawState is offline, it sets State to Offline on every
 * disk whose ArrayId matches, leaving RawState untouched.
 */
using IAStorUtil;
using Middleware;
using DiskState = IAStorUtil.DiskState;

namespace IAStorDataMgr
{
    /// <summary>
    /// Shows every disk of an offline array as offline.
    /// </summary>
    public static class OfflineArrayTranslator
    {
        public static void Translate(SystemData sysData)
        {
            foreach (ArrayTable array in sysData.Arrays)
            {
                if (array.RawState == ArrayState.ArrStateOffline)
                {
                    // The inner scan runs once per offline array; for example, 2 offline arrays
                    // and 10 disks give 20 comparisons. A disk whose ArrayId matches no offline
                    // array is left as it was.
                    foreach (DiskTable disk in sysData.Disks)
                    {
                        if (disk.ArrayId == array.Id)
                        {
                            disk.State = DiskState.Offline;
                        }
                    }
                }
            }
        }
    }
}
